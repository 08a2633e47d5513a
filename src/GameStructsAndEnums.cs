/*
 * Plain data classes that are turned into or read from JSON with Newtonsoft.Json as game messages,
 * plus enums for message kinds, scene numbers and build environment. The classes hold public
 * fields and no logic. The only methods are the two GetJsonString helpers. Card, bet, pot and chip
 * values are carried as int and long fields. NetworkMessageState labels which of these payloads a
 * message carries.
 */
using System;
using System.Collections.Generic;

    public class CutPattiChangeDealer
    {
            public int dealerAmount;

    }

    public class CutPattiChatMessageTemplate
    {
        public String chatMessage;
        public String receiverID;
        public String senderID;

        /// <summary>
        /// Serializes the argument, not this instance, so a caller must pass the object itself. A
        /// null argument gives the JSON text "null".
        /// </summary>
        public string GetJsonStringForChat(CutPattiChatMessageTemplate cutPattiChatObj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(cutPattiChatObj);
        }

    }
  
    public class CutPattiGift
    {
        public int giftId;
        /// <summary>
        /// Same pattern as the chat helper: the argument is serialized, not this instance.
        /// </summary>
        public string GetJsonStringForGift(CutPattiGift cutPattiGiftObj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(cutPattiGiftObj);
        }
    }

    public class CutPattiInitialCard
    {
        /// <summary>
        /// Keyed by user id with an int card per user. It is created empty, so a new instance never
        /// has a null map.
        /// </summary>
        public Dictionary<string, int> usersCard = new Dictionary<string, int>();
        public string highCardUser;
        public int dealerCard;
        public long betAmount;
        public long potAmount;

        /// <summary>
        /// gameStarterCard and isGameStarterWinner are sent together with the initial deal in this
        /// one object.
        /// </summary>
        public int gameStarterCard;
        public bool isGameStarterWinner;

    }

    public class CutPattiTip
    {
        public string playerID;
        public long  tipAmount;
    }

    public class CutPattiWinner
    {
        public string userId; 
        public long potAmount;
        public long totalChips;
    }

    public class CutPattiMove
    {
        public string userId;
        public int card;
        public bool isForceToStandUp;
        public bool isMove;
        public long betAmount;
        public bool isPack;
        public bool isTimeOut;
        public long potAmount;
        public long totalChips;
        public bool canIncreaseBet;
    }
    public class DealerCard
    {
        public int dealerCard;
    }

    public class FriendInvitationTemplete
    {
        public String roomID;
        public long bootAmount;
    }


    public class GameStarterUser
    {
        public string gameStarterID;
        public int gameStarterCardNum;
    }

    public class HighCardUser
    {
        public string highCardUser;
    }

    public class PrivateMessageTemplate
    {
        public string cardData;
        public string receiverID;
    }

    /// <summary>
    /// Table state sent to one player who joins mid-hand: the dealer card and the pot.
    /// </summary>
    public class PrivateMessage
    {
        public string receiverID;
        public int dealerCardNum;
        public long totalPotAmount;
    }

    /// <summary>
    /// Kind of a ServerChat message. It travels as its number, so the order must not change.
    /// </summary>
    public enum NetworkMessageState
    {
        Chat,
        Tip,
        Gift,
        Winner,
        InitialCards,
        CountDounStart,
        HighCardUserDeclare,
        GenerateDealerCard,
        GameStarterUser,
        UserCustomDataUpdatedMessage,
        PrivateMessage,
        ChangeDealer,
        FBFriendInvitation,
        FBInvitationReject,
        ConnectNotification
    }

    /// <summary>
    /// Scene numbers: Login is the guest scene, Home the Facebook lobby.
    /// </summary>
    public enum GameLevel
    {
        /// <summary>
        /// These values are cast to int and passed to Application.LoadLevel as build indexes. They
        /// must match the scene order in the build settings.
        /// </summary>
        Splash = 0,
        Login = 1,
        Home = 2
    }

    public enum ApplicationEnvironment
    {
        Development,
        Production
    }
