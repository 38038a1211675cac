/*
 * Keeps a reference to its ShowNotificationsUtils and registers events on construction. Both
 * overrides only delegate to BaseMediator.
 */
using Belvevik.Kotr.View.Mediators;
using UnityEngine;

public class ShowNotificationsUtilsMediator : BaseMediator
{
    private ShowNotificationsUtils _ui;

    public ShowNotificationsUtilsMediator(ShowNotificationsUtils ui)
    {
        _ui = ui;
        RegisterEvents();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();
    }
}
