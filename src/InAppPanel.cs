/*
 * Each of the six purchase buttons shows the loader and passes a fixed index, 0 through 5, to
 * UnibillDemo.Instance.PurchaseItemWithID. The loader stays up until DisableInAppLoader is called.
 */
using UnityEngine;
using tag.network.appwarp;

public class InAppPanel : MonoBehaviour {

    public GameObject inAppLoader;
    public static InAppPanel Instance;
    public bool isInAppRequest;
    static string[] SKU = {"item_1", "item_2", "item_3", "item_4", "item_5", "item_6"};
    // Use this for initialization
	void Start () {
        // Set in Start, so Instance stays null until this panel has been enabled once.
        Instance = this;
	}

    public void Item1_Purchase()
    {
        inAppLoader.SetActive(true);
        UnibillDemo.Instance.PurchaseItemWithID(0);
    }

    public void Item2_Purchase()
    {
        inAppLoader.SetActive(true);
        UnibillDemo.Instance.PurchaseItemWithID(1);
        
        
    }

    public void Item3_Purchase()
    {
        inAppLoader.SetActive(true);
        UnibillDemo.Instance.PurchaseItemWithID(2);
        
    }

    public void Item4_Purchase()
    {
        inAppLoader.SetActive(true);
        UnibillDemo.Instance.PurchaseItemWithID(3);
        
        
    }

    public void Item5_Purchase()
    {
        inAppLoader.SetActive(true);
        UnibillDemo.Instance.PurchaseItemWithID(4);
    }

    public void Item6_Purchase()
    {
        inAppLoader.SetActive(true);
        UnibillDemo.Instance.PurchaseItemWithID(5);
    }

    public void OnCloseButtonClicked()
    {
        this.gameObject.SetActive(false);
    }
    public void DisableInAppLoader()
    {
        inAppLoader.SetActive(false);
    }

}
