/*
 * Shows a short localized message. Prepare maps the message type to a translation term, appends an
 * optional extra string and writes the result to the Msg label. ShowMessage activates the window
 * and then calls Prepare to fill it.
 */
using UnityEngine;

//==============================================================
public class TWindowShortMsg : TBasePage
//==============================================================
{
  /// <summary>
  /// Label that receives the combined text.
  /// </summary>
  public UILabel Msg;

  //--------------------------------------------------------------
  void Prepare(EMsgType MsgType, string SubStr)
  //--------------------------------------------------------------
  {
    // Starts empty, so a message type with no case below produces only SubStr.
    string Messg = string.Empty;

    // Each case looks up one term under "ShortMsg/" and appends its translation. Term names are
    // used exactly as written, so renaming a term in the localization data requires changing the
    // matching string here.
    switch(MsgType)
    {
      case EMsgType.Failure:
      {//...................
        Messg += I2.Loc.LocalizationManager.GetTermTranslation("ShortMsg/Failure");
      }
      break;

      case EMsgType.Error:
      {//...................
        Messg += I2.Loc.LocalizationManager.GetTermTranslation("ShortMsg/Error:");
      }
      break;

      //IAP
      case EMsgType.PurchaseSucceded:
      {//...................
        Messg += I2.Loc.LocalizationManager.GetTermTranslation("ShortMsg/PurchaseSucceded");
      }
      break;

      case EMsgType.PurchaseFailed:
      {//...................
        Messg += I2.Loc.LocalizationManager.GetTermTranslation("ShortMsg/PurchaseFailed");
      }
      break;

      case EMsgType.ConsumePurchaseSucceeded:
      {//...................
        Messg += I2.Loc.LocalizationManager.GetTermTranslation("ShortMsg/ConsumePurchaseSucceeded");
      }
      break;

      case EMsgType.ConsumePurchaseFailed:
      {//...................
        Messg += I2.Loc.LocalizationManager.GetTermTranslation("ShortMsg/ConsumePurchaseFailed");
      }
      break;

      case EMsgType.TransactionRestored:
      {//...................
        Messg += I2.Loc.LocalizationManager.GetTermTranslation("ShortMsg/TransactionRestored");
      }
      break;

      case EMsgType.RestoreSucceeded:
      {//...................
        Messg += I2.Loc.LocalizationManager.GetTermTranslation("ShortMsg/RestoreSucceeded");
      }
      break;

      case EMsgType.RestoreFailed:
      {//...................
        Messg += I2.Loc.LocalizationManager.GetTermTranslation("ShortMsg/RestoreFailed");
      }
      break;

      case EMsgType.SendInviteSuccessed:
      {//...................
        Messg += I2.Loc.LocalizationManager.GetTermTranslation("ShortMsg/SendInviteSuccessed");
      }
      break;

      case EMsgType.SaveDataCorruption:
      {//...................
        Messg += I2.Loc.LocalizationManager.GetTermTranslation("ShortMsg/Save data corruption");
      }
      break;

      case EMsgType.PleaseReEnter:
      {//...................
        Messg += I2.Loc.LocalizationManager.GetTermTranslation("ShortMsg/PleaseReEnter");
      }
      break;

      case EMsgType.GetFreeLicense:
      {//...................
        Messg += I2.Loc.LocalizationManager.GetTermTranslation("ShortMsg/GetFreeLicense");
      }
      break;

      case EMsgType.GameWasLoadedFromServer:
      {//...................
        Messg += I2.Loc.LocalizationManager.GetTermTranslation("ShortMsg/GameWasLoadedFromServer");
      }
      break;

      case EMsgType.Need5Level:
      {//...................
        Messg += I2.Loc.LocalizationManager.GetTermTranslation("ShortMsg/Need5Level");
      }
      break;

      case EMsgType.CouldNotConnectToServer:
      {//...................
        Messg += I2.Loc.LocalizationManager.GetTermTranslation("ShortMsg/CouldNotConnectToServer");
      }
      break;
    }

    // SubStr is appended with no separator, so any space or punctuation must come from the
    // translation or the caller. An empty SubStr leaves only the translated text.
    Msg.text = Messg + SubStr;
  }

  //--------------------------------------------------------------
  public void ShowMessage(EMsgType MsgType, string SubStr = "")
  //--------------------------------------------------------------
  {
    // The window is activated first and then filled. SubStr defaults to empty, so callers may pass
    // only the message type.
    gameObject.SetActive(true);
    Prepare(MsgType, SubStr);
  }
}
