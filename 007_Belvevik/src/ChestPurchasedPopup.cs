/*
 * Confirmation popup shown after a chest purchase. The UI state manager fills it through
 * InitUIFromCache with the chest name, the contents text, the alliance text and the chest id.
 * "More chests" just hides the popup. "View chests" opens the crafting screen in chest mode with
 * this chest id. In an additive scene it instead hides any ChestsScreen on the stack and then the
 * popup. The show, hide and cache hooks are empty.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class ChestPurchasedPopup : MonoBehaviour, IUIManaged
{
  public static readonly string RES_ID = "ChestPurchasedPopup";
  public UIEventListener MoreChestsButton;
  public UIEventListener ViewChestsButton;
  [SerializeField]
  private UILabel _chestName;
  [SerializeField]
  private UILabel _chestContents;
  [SerializeField]
  private UILabel _allianceContents;
  private IUIStateManager _stateManager;
  /// <summary>
  /// Stays -1 until InitUIFromCache receives an id, and ViewChests passes it on unchanged.
  /// </summary>
  private int _chestId = -1;

  private void Start()
  {
    this._stateManager = ClientSingleton.Instance.UIStateManager;
    this.MoreChestsButton.onClick += new UIEventListener.VoidDelegate(this.CloseWindow);
    this.ViewChestsButton.onClick += new UIEventListener.VoidDelegate(this.ViewChests);
  }

  public void CloseWindow(GameObject go)
  {
    this._stateManager.HideUI(this.gameObject);
  }

  private void ViewChests(GameObject go)
  {
    if (!ClientSingleton.Instance.TransitionManager.IsCurrentSceneAdditive())
    {
      Dictionary<string, object> extensionDictionary = new Dictionary<string, object>();
      extensionDictionary.Add("chestId", this._chestId);
      Belvevik.Kotr.Events.Crafting.TriggerOpenCraftingScreen(CraftingScene.SceneMode.Chests, extensionDictionary);
    }
    else
    {
      GameObject _open = this._stateManager.GetFromStack(ChestsScreen.RES_ID);
      if ((UnityEngine.Object) _open != (UnityEngine.Object) null)
        this._stateManager.HideUI(_open);
      this._stateManager.HideUI(this.gameObject);
    }
  }

  public void InitUIFromCache(params object[] args)
  {
    // Expects args in this order: name string, contents string, alliance string, int chest id.
    // With fewer than four, it logs a warning and leaves the labels as they were. The casts throw
    // if an argument has another type.
    if (args.Length < 4)
    {
      Belvevik.Lumberjack.Logger.LogUi(LogLevel.WARN, string.Format("ChestPurchasedPopup::InitUIFromCache() not enought args ({0})", args.Length));
    }
    else
    {
      this._chestName.text = (string) args[0];
      this._chestContents.text = "[FFFFFF]" + L10NUtils.Localize("chests_info_includes") + "[-]\n" + (string) args[1];
      string str = (string) args[2];
      // Empty alliance text also leaves out the alliance heading, so the label ends up blank.
      if (string.IsNullOrEmpty(str))
        this._allianceContents.text = string.Empty;
      else
        this._allianceContents.text = "[FFFFFF]" + L10NUtils.Localize("chests_info_alliance") + "[-]\n" + str;
      this._chestId = (int) args[3];
    }
  }

  public void ShowUI(OnAnimationCompleted callback)
  {
  }

  public void HideUI(OnAnimationCompleted callback)
  {
  }

  public void ReturnUIToCache()
  {
  }
}
