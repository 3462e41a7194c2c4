// Stand-in for the app store (Unity IAP), which cannot be had here: every purchase is refused and
// logged, and no coins are given, unless a test's own call to PayForTest has set it to pay.
using UnityEngine;

public class IAPManagerScript : MonoBehaviour
{
    public delegate void ActionGotCoins(int coins);
    public static event ActionGotCoins OnActionGotCoins;

    bool paying;

    private void OnEnable()
    {
        GameButtonController.OnActionByCoins += BuyCoins;
    }

    private void OnDisable()
    {
        GameButtonController.OnActionByCoins -= BuyCoins;
    }

    public void PayForTest()
    {
        paying = true;
    }

    void BuyCoins(int no)
    {
        if (!paying)
        {
            Debug.Log("store: no app store here, purchase of " + no + " coins refused");
        }
        else if (OnActionGotCoins != null)
        {
            OnActionGotCoins(no);
        }
    }
}
