// Stand-in for the Unibill billing plug-in (its demo script UnibillDemo). There is no store on this
// machine: every purchase goes unpaid, no chips are given, and the in-app loader is hidden again.
using System;

public class UnibillDemo
{
    public static readonly UnibillDemo Instance = new UnibillDemo();

    public void PurchaseItemWithID(int index)
    {
        Console.WriteLine("Billing: purchase of item " + index + " was not paid (no store on this machine).");
        if (InAppPanel.Instance != null)
            InAppPanel.Instance.DisableInAppLoader();
    }
}
