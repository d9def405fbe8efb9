/*
 * Turns store purchase data into in-game rewards and shop price labels for a fixed set of product
 * ids. MapSkus registers all of the ids with OpenIAB for the Google store. After an inventory
 * query, OnQueryInventorySucceeded first writes store prices and computed savings into GUI labels,
 * then grants the owned purchases the inventory holds, handing the ticket packs to
 * OnQueryInventorySucceeded_LuckGetInfo and OnQueryInventorySucceeded_LuckCheck. ConsumePurchase
 * handles one purchase at a time through a switch on its id. Both paths change the shared Player,
 * Game, Ad and GUI state in the same way for each product, so a change to one product's reward has
 * to be made in both places.
 */
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using Mathf = UnityEngine.Mathf;
using OnePF;
using static GE;

public class BillingHelper
{
    #region SKUs

    /// <summary>
    /// Each id is used both as the in-game key and as the store id, because MapSkus maps each one
    /// to an identical Google store id. Renaming one here therefore changes what the store is asked
    /// for.
    /// </summary>
    public const string SKU_NO_AD = "sku_no_ad";
    public const string SKU_BONUSES = "sku_bonuses";
    public const string SKU_Licence_1 = "sku_licence_1";
    public const string SKU_Licence_3 = "sku_licence_3";
    public const string SKU_Licence_5 = "sku_licence_5";
    public const string SKU_Licence_10 = "sku_licence_10";
    public const string SKU_Luck_1 = "sku_luck_1";
    public const string SKU_Luck_2 = "sku_luck_2";
    public const string SKU_Luck_5 = "sku_luck_5";
    public const string SKU_Luck_12 = "sku_luck_12";
    public const string SKU_Luck_25 = "sku_luck_25";
    public const string SKU_Luck_65 = "sku_luck_65";
    public const string SKU_Luck_135 = "sku_luck_135";
    public const string SKU_Luck_250 = "sku_luck_250";
    public const string SKU_Starter_kit_1 = "starter_kit_1";
    public const string SKU_Starter_kit_2 = "starter_kit_2";
    public const string SKU_Luck_Bank_1 = "sku_luck_bank_1";
    public const string SKU_Luck_Bank_2 = "sku_luck_bank_2";
    public const string SKU_Luck_Bank_3 = "sku_luck_bank_3";
    public const string SKU_Luck_Bank_4 = "sku_luck_bank_4";
    public const string SKU_Luck_Bank_5 = "sku_luck_bank_5";
    public const string SKU_Luck_Bank_6 = "sku_luck_bank_6";
    public const string SKU_Luck_Bank_7 = "sku_luck_bank_7";
    public const string SKU_Luck_Bank_8 = "sku_luck_bank_8";

    /// <summary>
    /// Lists all 24 ids declared above, in the same order that MapSkus registers them.
    /// </summary>
    public static string[] SKU_ARRAY = 
    {
        SKU_NO_AD,
        SKU_BONUSES,
        SKU_Licence_1,
        SKU_Licence_3,
        SKU_Licence_5,
        SKU_Licence_10,
        SKU_Luck_1,
        SKU_Luck_2,
        SKU_Luck_5,
        SKU_Luck_12,
        SKU_Luck_25,
        SKU_Luck_65,
        SKU_Luck_135,
        SKU_Luck_250,
        SKU_Starter_kit_1,
        SKU_Starter_kit_2,
        SKU_Luck_Bank_1,
        SKU_Luck_Bank_2,
        SKU_Luck_Bank_3,
        SKU_Luck_Bank_4,
        SKU_Luck_Bank_5,
        SKU_Luck_Bank_6,
        SKU_Luck_Bank_7,
        SKU_Luck_Bank_8
    };

    #endregion

    /// <summary>
    /// Registers each product with OpenIAB so that the in-game id and the Google store id are the
    /// same string. A product left out here is not mapped for that store.
    /// </summary>
    public static void MapSkus()
    {
        OpenIAB.mapSku(SKU_NO_AD, OpenIAB_Android.STORE_GOOGLE, SKU_NO_AD);
        OpenIAB.mapSku(SKU_BONUSES, OpenIAB_Android.STORE_GOOGLE, SKU_BONUSES);
        OpenIAB.mapSku(SKU_Licence_1, OpenIAB_Android.STORE_GOOGLE, SKU_Licence_1);
        OpenIAB.mapSku(SKU_Licence_3, OpenIAB_Android.STORE_GOOGLE, SKU_Licence_3);
        OpenIAB.mapSku(SKU_Licence_5, OpenIAB_Android.STORE_GOOGLE, SKU_Licence_5);
        OpenIAB.mapSku(SKU_Licence_10, OpenIAB_Android.STORE_GOOGLE, SKU_Licence_10);
        OpenIAB.mapSku(SKU_Luck_1, OpenIAB_Android.STORE_GOOGLE, SKU_Luck_1);
        OpenIAB.mapSku(SKU_Luck_2, OpenIAB_Android.STORE_GOOGLE, SKU_Luck_2);
        OpenIAB.mapSku(SKU_Luck_5, OpenIAB_Android.STORE_GOOGLE, SKU_Luck_5);
        OpenIAB.mapSku(SKU_Luck_12, OpenIAB_Android.STORE_GOOGLE, SKU_Luck_12);
        OpenIAB.mapSku(SKU_Luck_25, OpenIAB_Android.STORE_GOOGLE, SKU_Luck_25);
        OpenIAB.mapSku(SKU_Luck_65, OpenIAB_Android.STORE_GOOGLE, SKU_Luck_65);
        OpenIAB.mapSku(SKU_Luck_135, OpenIAB_Android.STORE_GOOGLE, SKU_Luck_135);
        OpenIAB.mapSku(SKU_Luck_250, OpenIAB_Android.STORE_GOOGLE, SKU_Luck_250);
        OpenIAB.mapSku(SKU_Starter_kit_1, OpenIAB_Android.STORE_GOOGLE, SKU_Starter_kit_1);
        OpenIAB.mapSku(SKU_Starter_kit_2, OpenIAB_Android.STORE_GOOGLE, SKU_Starter_kit_2);
        OpenIAB.mapSku(SKU_Luck_Bank_1, OpenIAB_Android.STORE_GOOGLE, SKU_Luck_Bank_1);
        OpenIAB.mapSku(SKU_Luck_Bank_2, OpenIAB_Android.STORE_GOOGLE, SKU_Luck_Bank_2);
        OpenIAB.mapSku(SKU_Luck_Bank_3, OpenIAB_Android.STORE_GOOGLE, SKU_Luck_Bank_3);
        OpenIAB.mapSku(SKU_Luck_Bank_4, OpenIAB_Android.STORE_GOOGLE, SKU_Luck_Bank_4);
        OpenIAB.mapSku(SKU_Luck_Bank_5, OpenIAB_Android.STORE_GOOGLE, SKU_Luck_Bank_5);
        OpenIAB.mapSku(SKU_Luck_Bank_6, OpenIAB_Android.STORE_GOOGLE, SKU_Luck_Bank_6);
        OpenIAB.mapSku(SKU_Luck_Bank_7, OpenIAB_Android.STORE_GOOGLE, SKU_Luck_Bank_7);
        OpenIAB.mapSku(SKU_Luck_Bank_8, OpenIAB_Android.STORE_GOOGLE, SKU_Luck_Bank_8);
    }

    private static Dictionary<string,int> ci;

    /// <summary>
    /// Runs when an inventory query has finished. Price labels come first and only read store
    /// details. Owned purchases are granted next. NoAd and bonuses stay owned and are applied only
    /// when the player lacks them. Licences, ticket packs and starter kits are granted and then
    /// consumed. Each branch is independent, so any mix of owned products is handled in one call.
    /// </summary>
    public static void OnQueryInventorySucceeded(Inventory inventory)
    {

#region Set Prices
        // A price label is written only when the store returned details for that id; otherwise the
        // label keeps its previous text.
        if (inventory._skuMap.ContainsKey(SKU_NO_AD))
        {
            SkuDetails sk = inventory._skuMap[SKU_NO_AD];
            // The label text is the store's price value and currency code joined by a space, for
            // example "3 USD", with no rounding or reformatting.
            GUI.PagePlayer.SubPageImproves.NoAdPriceTxt.text = sk.PriceValue + " " + sk.CurrencyCode;
        };

        if (inventory._skuMap.ContainsKey(SKU_BONUSES))
        {
            SkuDetails sk = inventory._skuMap[SKU_BONUSES];
            GUI.PagePlayer.SubPageImproves.BoostPriceTxt.text = sk.PriceValue + " " + sk.CurrencyCode;
        };


        // Only SKU_Licence_1 is checked, so this block relies on the 3, 5 and 10 packs being in
        // the map as well. The currency code of the single licence is reused for all four labels.
        if (inventory._skuMap.ContainsKey(SKU_Licence_1))
        {
            SkuDetails sk1 = inventory._skuMap[SKU_Licence_1];
            string cC = sk1.CurrencyCode;
            GUI.PagePlayer.SubPageImproves.License1PriceTxt.text = sk1.PriceValue + " " + cC;
            // The single licence is the baseline for the savings below, so its own saving is
            // always shown as zero.
            GUI.PagePlayer.SubPageImproves.License1DeltaPriceTxt.text = "(0 " + cC + ")";

            SkuDetails sk3 = inventory._skuMap[SKU_Licence_3];
            GUI.PagePlayer.SubPageImproves.License3PriceTxt.text = sk3.PriceValue + " " + cC;
            // A pack's saving is its size times the single price minus the pack price. For
            // example, a single price of "2" and a three-pack price of "5" give 3 * 2 - 5 = 1,
            // shown as "(1 USD)". int.Parse requires these price strings to be whole numbers.
            int dlt = 3 * int.Parse(sk1.PriceValue);
            dlt -= int.Parse(sk3.PriceValue);
            GUI.PagePlayer.SubPageImproves.License3DeltaPriceTxt.text = "(" + dlt + " " + cC + ")";

            SkuDetails sk5 = inventory._skuMap[SKU_Licence_5];
            GUI.PagePlayer.SubPageImproves.License5PriceTxt.text = sk5.PriceValue + " " + cC;
            dlt = 5 * int.Parse(sk1.PriceValue);
            dlt -= int.Parse(sk5.PriceValue);
            GUI.PagePlayer.SubPageImproves.License5DeltaPriceTxt.text = "(" + dlt + " " + cC + ")";

            SkuDetails sk10 = inventory._skuMap[SKU_Licence_10];
            GUI.PagePlayer.SubPageImproves.License10PriceTxt.text = sk10.PriceValue + " " + cC;
            dlt = 10 * int.Parse(sk1.PriceValue);
            dlt -= int.Parse(sk10.PriceValue);
            GUI.PagePlayer.SubPageImproves.License10DeltaPriceTxt.text = "(" + dlt + " " + cC + ")";

            // This flag is set only when the licence labels were filled, so a query without
            // licence details leaves it unchanged.
            TIAP.PriceUpdated = true;
        };

        // The ticket bank buttons are filled before the starter kit prices below, which use the
        // bank price per ticket in their reference price.
        OnQueryInventorySucceeded_LuckGetInfo(inventory);

        // These are unit prices for the starter kit comparison. Each one stays 0 when its id is
        // missing from the map, which drops that part from the reference price. fLB is the first
        // bank pack's price divided by its ticket count, so it is a price per ticket.
        float fLic = 0;
        float fLB = 0;
        float fBst = 0;
        if (inventory._skuMap.ContainsKey(SKU_Licence_1)) { fLic = float.Parse(inventory._skuMap[SKU_Licence_1].PriceValue); };
        if (inventory._skuMap.ContainsKey(SKU_Luck_Bank_1)) { fLB = float.Parse(inventory._skuMap[SKU_Luck_Bank_1].PriceValue) / Const.Luck_Bank_1; };
        if (inventory._skuMap.ContainsKey(SKU_BONUSES)) { fBst = float.Parse(inventory._skuMap[SKU_BONUSES].PriceValue); };

        // As with the licences, only the first kit is checked, and the second kit is read on the
        // assumption that it is also present.
        if (inventory._skuMap.ContainsKey(SKU_Starter_kit_1))
        {
            SkuDetails sk = inventory._skuMap[SKU_Starter_kit_1];
            GUI.PageStarterKits.LabKit1NewPrice.text = sk.PriceValue + " " + sk.CurrencyCode;

            int lC = Const.Luck_Bank_3;
            // This is the reference price of the kit's contents bought separately: five licences,
            // 1 + lC tickets at the per-ticket bank price, and one bonus purchase. With fLic 2,
            // fLB 0.1, lC 20 and fBst 3, it is 10 + 2.1 + 3 = 15.1, shown as the old price.
            float fr = 5 * fLic + (1 + lC) * fLB + fBst;
            GUI.PageStarterKits.LabKit1OldPrice.text = fr + " " + sk.CurrencyCode;

            float priNew;
            // If the store price does not parse as a float, the kit price is taken as equal to the
            // reference price, which makes the shown saving 0%.
            if (!float.TryParse(sk.PriceValue, out priNew)) { priNew = fr; }
            // The saving is a whole percent of the reference price. With fr 15.1 and priNew 9.99,
            // 100 * 5.11 / 15.1 is about 33.84, which rounds to 34 and is shown as "-34%".
            int proc = (int)Mathf.Round(100f * (fr - priNew) / fr);
            string ecP = string.Format("-{0}%", proc);
            GUI.PageStarterKits.LabKit1EconomPrice.text = ecP;

            // The label shows lC, the same ticket count that the grant code adds to Tickets for
            // this kit.
            GUI.PageStarterKits.LabKit1LuckCount.text = string.Format("+{0}", lC);

            sk = inventory._skuMap[SKU_Starter_kit_2];
            GUI.PageStarterKits.LabKit2NewPrice.text = sk.PriceValue + " " + sk.CurrencyCode;
            lC = Const.Luck_Bank_4;
            // The second kit uses ten licences and 3 + lC tickets in its reference price, with lC
            // taken from the fourth bank pack. The parsing and percentage steps repeat those of
            // the first kit.
            fr = 10 * fLic + (3 + lC) * fLB + fBst;
            GUI.PageStarterKits.LabKit2OldPrice.text = fr + " " + sk.CurrencyCode;
            if (!float.TryParse(sk.PriceValue, out priNew)) { priNew = fr; }
            proc = (int)Mathf.Round(100f * (fr - priNew) / fr);
            ecP = string.Format("-{0}%", proc);
            GUI.PageStarterKits.LabKit2EconomPrice.text = ecP;

            GUI.PageStarterKits.LabKit2LuckCount.text = string.Format("+{0}", lC);

        };

#endregion


        // Owned purchases are granted from here on. Each grant is guarded by a null test on
        // GetPurchase, which is how a product that is not owned gets skipped.
        Purchase Pu = inventory.GetPurchase(SKU_NO_AD);
        bool hasNoAd = (Pu != null && VerifyDeveloperPayload(Pu.DeveloperPayload));
        // Logs the NoAd ownership result on every query, whether or not anything changes.
        Debug.Log("User " + (hasNoAd ? "HAS" : "HAS NO") + " NoAd");
        // NoAd is not consumed, so it is found again on later queries. Checking NetReklami against
        // 13 first means repeat queries skip the save and ad calls once the value is already set.
        if (hasNoAd && Player.NetReklami != 13)
        {
            Player.NetReklami = 13;
            Player.Save();
            Ad.HideAd();
            Ad.InterstitialAd = false;
            Game.Save();
        };

        Pu = inventory.GetPurchase(SKU_BONUSES);
        bool hasBoosts = (Pu != null && VerifyDeveloperPayload(Pu.DeveloperPayload));
        Debug.Log("User " + (hasBoosts ? "HAS" : "HAS NO") + " patronage");
        // Bonuses follow the same pattern. They are applied and saved only while BoostValue
        // differs from the default boost, and they are not consumed.
        if (hasBoosts && Player.BoostValue != Const.PlayerBoostDef)
        {
            Player.BoostValue = Const.PlayerBoostDef;
            // RecalculateFactorysParam is called after every BoostValue change in this class,
            // before the player is saved.
            Player.RecalculateFactorysParam();
            Player.Save();
        };

        // A licence pack adds its size to LicenseAutoSend, refreshes the player page when it is
        // showing, and is then consumed. There is no already-applied check, so a purchase still in
        // the inventory on a later query is added again.
        Pu = inventory.GetPurchase(SKU_Licence_1);
        if (Pu != null && VerifyDeveloperPayload(Pu.DeveloperPayload))
        {
            Player.LicenseAutoSend += 1;
            if (GUI.CurPage == TGuiPageType.Player) { GUI.RefreshCurPage(); }
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Licence_1));
        }

        Pu = inventory.GetPurchase(SKU_Licence_3);
        if (Pu != null && VerifyDeveloperPayload(Pu.DeveloperPayload))
        {
            Player.LicenseAutoSend += 3;
            if (GUI.CurPage == TGuiPageType.Player) { GUI.RefreshCurPage(); }
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Licence_3));
        }

        Pu = inventory.GetPurchase(SKU_Licence_5);
        if (Pu != null && VerifyDeveloperPayload(Pu.DeveloperPayload))
        {
            Player.LicenseAutoSend += 5;
            if (GUI.CurPage == TGuiPageType.Player) { GUI.RefreshCurPage(); }
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Licence_5));
        }

        Pu = inventory.GetPurchase(SKU_Licence_10);
        if (Pu != null && VerifyDeveloperPayload(Pu.DeveloperPayload))
        {
            Player.LicenseAutoSend += 10;
            if (GUI.CurPage == TGuiPageType.Player) { GUI.RefreshCurPage(); }
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Licence_10));
        }

        // Ticket packs and bank packs are granted and consumed in this helper, between the
        // licences and the starter kits.
        OnQueryInventorySucceeded_LuckCheck(inventory);

        //Starter Kits
        Pu = inventory.GetPurchase(SKU_Starter_kit_1);
        // A starter kit bundles several rewards: the NoAd effect if it is not already set, the
        // default boost, five licences, the third bank pack's ticket count and 1500 speed-up
        // points. StarterKitsSeconds is reset to 0, and Player and Game are both saved before the
        // purchase is consumed.
        if (Pu != null && VerifyDeveloperPayload(Pu.DeveloperPayload))
        {
            // Unlike the standalone NoAd branch, this branch does not save here. Player.Save is
            // deferred until all the kit rewards are set.
            if (Player.NetReklami != 13)
            {
                Player.NetReklami = 13;
                Ad.HideAd();
                Ad.InterstitialAd = false;
            }
            Player.BoostValue = Const.PlayerBoostDef;
            Player.RecalculateFactorysParam();
            Player.LicenseAutoSend += 5;
            if (GUI.CurPage == TGuiPageType.Player) { GUI.RefreshCurPage(); }

            // The tickets granted equal the third bank pack's count, the same lC that the price
            // page shows for this kit.
            Player.Tickets += Const.Luck_Bank_3;
            Player.SpeedUpPoints += 1500;

            Game.StarterKitsSeconds = 0;

            // Both saves run before consumeProduct, so the granted state is stored before the
            // store is told the purchase is used.
            Player.Save();
            Game.Save();
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Starter_kit_1));
        };
        // The second kit repeats the first with ten licences, the fourth bank pack's tickets and
        // 3500 points.
        Pu = inventory.GetPurchase(SKU_Starter_kit_2);
        if (Pu != null && VerifyDeveloperPayload(Pu.DeveloperPayload))
        {
            if (Player.NetReklami != 13)
            {
                Player.NetReklami = 13;
                Ad.HideAd();
                Ad.InterstitialAd = false;
            }
            Player.BoostValue = Const.PlayerBoostDef;
            Player.RecalculateFactorysParam();
            Player.LicenseAutoSend += 10;
            if (GUI.CurPage == TGuiPageType.Player) { GUI.RefreshCurPage(); }

            Player.Tickets += Const.Luck_Bank_4;
            Player.SpeedUpPoints += 3500;

            Game.StarterKitsSeconds = 0;

            Player.Save();
            Game.Save();
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Starter_kit_2));
        };


    } //OnQueryInventorySucceeded

    /// <summary>
    /// Copies the currency code and the raw price string of bank packs 1 to 8 onto
    /// GUI.PageLuck.BuyItems in order. Only the first pack's presence is checked before all eight
    /// are read, and BuyItems needs at least eight entries. Nothing is written when the first pack
    /// is missing.
    /// </summary>
    private static void OnQueryInventorySucceeded_LuckGetInfo(Inventory inventory)
    {
        if (inventory._skuMap.ContainsKey(SKU_Luck_Bank_1))
        {
            SkuDetails sk;
            TGUIItemBuyLuck bt;

            sk = inventory._skuMap[SKU_Luck_Bank_1];
            // Index i of BuyItems receives bank pack i + 1.
            bt = GUI.PageLuck.BuyItems[0];
            bt.PriceCode = sk.CurrencyCode;
            bt.Price = sk.PriceValue;

            sk = inventory._skuMap[SKU_Luck_Bank_2];
            bt = GUI.PageLuck.BuyItems[1];
            bt.PriceCode = sk.CurrencyCode;
            bt.Price = sk.PriceValue;

            sk = inventory._skuMap[SKU_Luck_Bank_3];
            bt = GUI.PageLuck.BuyItems[2];
            bt.PriceCode = sk.CurrencyCode;
            bt.Price = sk.PriceValue;

            sk = inventory._skuMap[SKU_Luck_Bank_4];
            bt = GUI.PageLuck.BuyItems[3];
            bt.PriceCode = sk.CurrencyCode;
            bt.Price = sk.PriceValue;

            sk = inventory._skuMap[SKU_Luck_Bank_5];
            bt = GUI.PageLuck.BuyItems[4];
            bt.PriceCode = sk.CurrencyCode;
            bt.Price = sk.PriceValue;

            sk = inventory._skuMap[SKU_Luck_Bank_6];
            bt = GUI.PageLuck.BuyItems[5];
            bt.PriceCode = sk.CurrencyCode;
            bt.Price = sk.PriceValue;

            sk = inventory._skuMap[SKU_Luck_Bank_7];
            bt = GUI.PageLuck.BuyItems[6];
            bt.PriceCode = sk.CurrencyCode;
            bt.Price = sk.PriceValue;

            sk = inventory._skuMap[SKU_Luck_Bank_8];
            bt = GUI.PageLuck.BuyItems[7];
            bt.PriceCode = sk.CurrencyCode;
            bt.Price = sk.PriceValue;

        }

    }
#region VerifyDeveloperPayload
    private static bool VerifyDeveloperPayload(string developerPayload)
    {
        return true;
    }
#endregion

    #region LuckAdd
    /// <summary>
    /// For each owned ticket pack or bank pack, adds the matching Const amount to Tickets and then
    /// consumes the purchase. There is no already-applied check, so each owned pack found in the
    /// inventory is added once per call. Unlike ConsumePurchase, this path puts nothing in the
    /// award window.
    /// </summary>
    private static void OnQueryInventorySucceeded_LuckCheck(Inventory inventory)
    {

        Purchase pl = inventory.GetPurchase(SKU_Luck_1);
        if (pl != null && VerifyDeveloperPayload(pl.DeveloperPayload))
        {
            Player.Tickets += Const.Luck_1;
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Luck_1));
        };

        pl = inventory.GetPurchase(SKU_Luck_2);
        if (pl != null && VerifyDeveloperPayload(pl.DeveloperPayload))
        {
            Player.Tickets += Const.Luck_2;
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Luck_2));
        };

        pl = inventory.GetPurchase(SKU_Luck_5);
        if (pl != null && VerifyDeveloperPayload(pl.DeveloperPayload))
        {
            Player.Tickets += Const.Luck_5;
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Luck_5));
        };

        pl = inventory.GetPurchase(SKU_Luck_12);
        if (pl != null && VerifyDeveloperPayload(pl.DeveloperPayload))
        {
            Player.Tickets += Const.Luck_12;
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Luck_12));
        };

        pl = inventory.GetPurchase(SKU_Luck_25);
        if (pl != null && VerifyDeveloperPayload(pl.DeveloperPayload))
        {
            Player.Tickets += Const.Luck_25;
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Luck_25));
        };

        pl = inventory.GetPurchase(SKU_Luck_65);
        if (pl != null && VerifyDeveloperPayload(pl.DeveloperPayload))
        {
            Player.Tickets += Const.Luck_65;
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Luck_65));
        };

        pl = inventory.GetPurchase(SKU_Luck_135);
        if (pl != null && VerifyDeveloperPayload(pl.DeveloperPayload))
        {
            Player.Tickets += Const.Luck_135;
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Luck_135));
        };

        pl = inventory.GetPurchase(SKU_Luck_250);
        if (pl != null && VerifyDeveloperPayload(pl.DeveloperPayload))
        {
            Player.Tickets += Const.Luck_250;
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Luck_250));
        };

        pl = inventory.GetPurchase(SKU_Luck_Bank_1);
        if (pl != null && VerifyDeveloperPayload(pl.DeveloperPayload))
        {
            Player.Tickets += Const.Luck_Bank_1;
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Luck_Bank_1));
        };

        pl = inventory.GetPurchase(SKU_Luck_Bank_2);
        if (pl != null && VerifyDeveloperPayload(pl.DeveloperPayload))
        {
            Player.Tickets += Const.Luck_Bank_2;
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Luck_Bank_2));
        };

        pl = inventory.GetPurchase(SKU_Luck_Bank_3);
        if (pl != null && VerifyDeveloperPayload(pl.DeveloperPayload))
        {
            Player.Tickets += Const.Luck_Bank_3;
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Luck_Bank_3));
        };

        pl = inventory.GetPurchase(SKU_Luck_Bank_4);
        if (pl != null && VerifyDeveloperPayload(pl.DeveloperPayload))
        {
            Player.Tickets += Const.Luck_Bank_4;
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Luck_Bank_4));
        };

        // From the fifth bank pack on, each pack also adds its matching Points constant to
        // SpeedUpPoints.
        pl = inventory.GetPurchase(SKU_Luck_Bank_5);
        if (pl != null && VerifyDeveloperPayload(pl.DeveloperPayload))
        {
            Player.Tickets += Const.Luck_Bank_5;
            Player.SpeedUpPoints += Const.Luck_Bank_5_Points;
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Luck_Bank_5));
        };


        pl = inventory.GetPurchase(SKU_Luck_Bank_6);
        if (pl != null && VerifyDeveloperPayload(pl.DeveloperPayload))
        {
            Player.Tickets += Const.Luck_Bank_6;
            Player.SpeedUpPoints += Const.Luck_Bank_6_Points;
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Luck_Bank_6));
        };

        pl = inventory.GetPurchase(SKU_Luck_Bank_7);
        if (pl != null && VerifyDeveloperPayload(pl.DeveloperPayload))
        {
            Player.Tickets += Const.Luck_Bank_7;
            Player.SpeedUpPoints += Const.Luck_Bank_7_Points;
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Luck_Bank_7));
        };

        pl = inventory.GetPurchase(SKU_Luck_Bank_8);
        if (pl != null && VerifyDeveloperPayload(pl.DeveloperPayload))
        {
            Player.Tickets += Const.Luck_Bank_8;
            Player.SpeedUpPoints += Const.Luck_Bank_8_Points;
            OpenIAB.consumeProduct(inventory.GetPurchase(SKU_Luck_Bank_8));
        };


    }
    #endregion

    #region Single Purchase Succeeded
    /// <summary>
    /// Grants the reward for one purchase, chosen by its Sku string. The effects for each product
    /// match the inventory path, but NoAd and bonuses are applied here without the already-applied
    /// checks. Licence and bank pack grants also add entries to the award window and show it. An id
    /// with no case gets no reward and is only logged.
    /// </summary>
    public static void ConsumePurchase(Purchase purchase)
    {
        switch (purchase.Sku)
        {
            // NoAd and bonuses are not passed to consumeProduct in this method, which matches the
            // inventory path where they stay owned.
            case SKU_NO_AD:
                Player.NetReklami = 13;
                Player.Save();
                Ad.HideAd();
                Ad.InterstitialAd = false;
                Game.Save();
                break;
            case SKU_BONUSES:
                Player.BoostValue = Const.PlayerBoostDef;
                Player.RecalculateFactorysParam();
                Player.Save();
                break;

            case SKU_Licence_1:
                Player.LicenseAutoSend += 1;
                if (GUI.CurPage == TGuiPageType.Player) { GUI.RefreshCurPage(); }
                OpenIAB.consumeProduct(purchase);
                // Throughout this switch, the award window entries use a first argument of 0 for
                // licence counts, 1 for ticket counts and 4 for speed-up points. ShowPage is
                // called after the entries are added.
                GUI.WindowCustomAward.AwardList.Add(0, 1);
                GUI.WindowCustomAward.ShowPage();
                break;
            case SKU_Licence_3:
                Player.LicenseAutoSend += 3;
                if (GUI.CurPage == TGuiPageType.Player) { GUI.RefreshCurPage(); }
                OpenIAB.consumeProduct(purchase);
                GUI.WindowCustomAward.AwardList.Add(0, 3);
                GUI.WindowCustomAward.ShowPage();
                break;
            case SKU_Licence_5:
                Player.LicenseAutoSend += 5;
                if (GUI.CurPage == TGuiPageType.Player) { GUI.RefreshCurPage(); }
                OpenIAB.consumeProduct(purchase);
                GUI.WindowCustomAward.AwardList.Add(0, 5);
                GUI.WindowCustomAward.ShowPage();
                break;
            case SKU_Licence_10:
                Player.LicenseAutoSend += 10;
                if (GUI.CurPage == TGuiPageType.Player) { GUI.RefreshCurPage(); }
                OpenIAB.consumeProduct(purchase);
                GUI.WindowCustomAward.AwardList.Add(0, 10);
                GUI.WindowCustomAward.ShowPage();
                break;

            // The plain ticket packs add tickets and are consumed, but unlike the bank packs they
            // add nothing to the award window.
            case SKU_Luck_1:
                Player.Tickets += Const.Luck_1;
                OpenIAB.consumeProduct(purchase);
                break;
            case SKU_Luck_2:
                Player.Tickets += Const.Luck_2;
                OpenIAB.consumeProduct(purchase);
                break;
            case SKU_Luck_5:
                Player.Tickets += Const.Luck_5;
                OpenIAB.consumeProduct(purchase);
                break;
            case SKU_Luck_12:
                Player.Tickets += Const.Luck_12;
                OpenIAB.consumeProduct(purchase);
                break;
            case SKU_Luck_25:
                Player.Tickets += Const.Luck_25;
                OpenIAB.consumeProduct(purchase);
                break;
            case SKU_Luck_65:
                Player.Tickets += Const.Luck_65;
                OpenIAB.consumeProduct(purchase);
                break;
            case SKU_Luck_135:
                Player.Tickets += Const.Luck_135;
                OpenIAB.consumeProduct(purchase);
                break;
            case SKU_Luck_250:
                Player.Tickets += Const.Luck_250;
                OpenIAB.consumeProduct(purchase);
                break;

            //Starter Kits
            case SKU_Starter_kit_1:
                // Kit handling here is the same as in OnQueryInventorySucceeded, except that the
                // given purchase is consumed instead of one looked up in the inventory.
                if (Player.NetReklami != 13)
                {
                    Player.NetReklami = 13;
                    Ad.HideAd();
                    Ad.InterstitialAd = false;
                }
                Player.BoostValue = Const.PlayerBoostDef;
                Player.RecalculateFactorysParam();
                Player.LicenseAutoSend += 5;
                if (GUI.CurPage == TGuiPageType.Player) { GUI.RefreshCurPage(); }
                
                Player.Tickets += Const.Luck_Bank_3;
                Player.SpeedUpPoints += 1500;
                
                Game.StarterKitsSeconds = 0;

                Player.Save();
                Game.Save();
                OpenIAB.consumeProduct(purchase);
                break;
            case SKU_Starter_kit_2:
                if (Player.NetReklami != 13)
                {
                    Player.NetReklami = 13;
                    Ad.HideAd();
                    Ad.InterstitialAd = false;
                }
                Player.BoostValue = Const.PlayerBoostDef;
                Player.RecalculateFactorysParam();
                Player.LicenseAutoSend += 10;
                if (GUI.CurPage == TGuiPageType.Player) { GUI.RefreshCurPage(); }

                Player.Tickets += Const.Luck_Bank_4;
                Player.SpeedUpPoints += 3500;

                Game.StarterKitsSeconds = 0;

                Player.Save();
                Game.Save();
                OpenIAB.consumeProduct(purchase);
                break;



            // Each bank pack reports its Const ticket count to the award window, the same amount
            // it adds to Tickets.
            case SKU_Luck_Bank_1:
                Player.Tickets += Const.Luck_Bank_1;
                OpenIAB.consumeProduct(purchase);
                GUI.WindowCustomAward.AwardList.Add(1, Const.Luck_Bank_1);
                GUI.WindowCustomAward.ShowPage();
                break;
            case SKU_Luck_Bank_2:
                Player.Tickets += Const.Luck_Bank_2;
                OpenIAB.consumeProduct(purchase);
                GUI.WindowCustomAward.AwardList.Add(1, Const.Luck_Bank_2);
                GUI.WindowCustomAward.ShowPage();
                break;
            case SKU_Luck_Bank_3:
                Player.Tickets += Const.Luck_Bank_3;
                OpenIAB.consumeProduct(purchase);
                GUI.WindowCustomAward.AwardList.Add(1, Const.Luck_Bank_3);
                GUI.WindowCustomAward.ShowPage();
                break;
            case SKU_Luck_Bank_4:
                Player.Tickets += Const.Luck_Bank_4;
                OpenIAB.consumeProduct(purchase);
                GUI.WindowCustomAward.AwardList.Add(1, Const.Luck_Bank_4);
                GUI.WindowCustomAward.ShowPage();
                break;
            case SKU_Luck_Bank_5:
                Player.Tickets += Const.Luck_Bank_5;
                Player.SpeedUpPoints += Const.Luck_Bank_5_Points;
                OpenIAB.consumeProduct(purchase);
                GUI.WindowCustomAward.AwardList.Add(1, Const.Luck_Bank_5);
                // Bank packs 5 to 8 add two award entries, tickets first and then speed-up points,
                // before the window is shown.
                GUI.WindowCustomAward.AwardList.Add(4, Const.Luck_Bank_5_Points);
                GUI.WindowCustomAward.ShowPage();
                break;
            case SKU_Luck_Bank_6:
                Player.Tickets += Const.Luck_Bank_6;
                Player.SpeedUpPoints += Const.Luck_Bank_6_Points;
                OpenIAB.consumeProduct(purchase);
                GUI.WindowCustomAward.AwardList.Add(1, Const.Luck_Bank_6);
                GUI.WindowCustomAward.AwardList.Add(4, Const.Luck_Bank_6_Points);
                GUI.WindowCustomAward.ShowPage();
                break;
            case SKU_Luck_Bank_7:
                Player.Tickets += Const.Luck_Bank_7;
                Player.SpeedUpPoints += Const.Luck_Bank_7_Points;
                OpenIAB.consumeProduct(purchase);
                GUI.WindowCustomAward.AwardList.Add(1, Const.Luck_Bank_7);
                GUI.WindowCustomAward.AwardList.Add(4, Const.Luck_Bank_7_Points);
                GUI.WindowCustomAward.ShowPage();
                break;
            case SKU_Luck_Bank_8:
                Player.Tickets += Const.Luck_Bank_8;
                Player.SpeedUpPoints += Const.Luck_Bank_8_Points;
                OpenIAB.consumeProduct(purchase);
                GUI.WindowCustomAward.AwardList.Add(1, Const.Luck_Bank_8);
                GUI.WindowCustomAward.AwardList.Add(4, Const.Luck_Bank_8_Points);
                GUI.WindowCustomAward.ShowPage();
                break;


            // An unknown id gets no reward and is not consumed; it is only logged as a warning.
            default:
                Debug.LogWarning("Unknown SKU: " + purchase.Sku);
                break;
        };
    }


    #endregion

};
