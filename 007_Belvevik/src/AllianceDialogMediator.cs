/*
 * Connects the alliance dialog to AllianceInfoService: each public method starts one server
 * request and wraps a success handler and an error handler in a CallbackContainer. Every handler,
 * success or error, ends in AllianceResponse on the dialog passed to the constructor, which
 * reports to the dialog's callback and hides the dialog. Only the join error handler passes false.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Context;
using Belvevik.Shared.Utility;
using Belvevik.Lumberjack;
using Belvevik.Server.Api;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Api;

using Logger = Belvevik.Lumberjack.Logger;

public class AllianceDialogMediator : BaseMediator
{
    /// <summary>
    /// The dialog that every server reply is routed back to.
    /// </summary>
    protected AllianceDialogMediatedUI _ui;

    public AllianceDialogMediator(AllianceDialogMediatedUI ui)
    {
        _ui = ui;
    }

    public void CreateAlliance(string allianceName)
    {
        AllianceInfoService.CreateAlliance(allianceName, new CallbackContainer<string>(
            (string item) => { onCreate(item); }, (GSError error) => { onCreateError(error); })
        );
    }

    private void onCreate(string item)
    {
        _ui.AllianceResponse();
    }

    private void onCreateError(Belvevik.Server.Api.GSError error)
    {
        _ui.AllianceResponse();
    }

    public void LeaveAlliance()
    {
        AllianceInfoService.LeaveAlliance(new CallbackContainer<string>(
            (string item) => { onLeave(item); }, (GSError error) => { onLeaveError(error); })
        );
    }

    private void onLeave(string item)
    {
        _ui.AllianceResponse();
    }

    private void onLeaveError(Belvevik.Server.Api.GSError error)
    {
        _ui.AllianceResponse();
    }

    /// <summary>
    /// The id passed to the success handler is not used; onJoin only closes the dialog.
    /// </summary>
    public void JoinAlliance(string allianceId)
    {
        AllianceInfoService.JoinAlliance(allianceId, new CallbackContainer<string>(
            (string id) => { onJoin(id); }, (GSError error) => { onJoinError(error); })
        );       
    }

    private void onJoin(string id)
    {
        _ui.AllianceResponse();
    }

    private void onJoinError(GSError error)
    {
        _ui.AllianceResponse(false);
    }

    public void KickAlliance(string user)
    {
        AllianceInfoService.KickFromAlliance(user, new CallbackContainer<string>(
            (string item) => { onKick(item); }, (GSError error) => { onKickError(error); })
        );
    }

    private void onKick(string item)
    {
        _ui.AllianceResponse();
    }

    private void onKickError(GSError error)
    {
        _ui.AllianceResponse();
    }

    /// <summary>
    /// Accept and reject share the same handlers, so the reply does not say which one was sent. The
    /// dialog relies on its own flag, set on cancel.
    /// </summary>
    public void DecideAlliance(string userId, bool accept)
    {
        if (accept)
        {
            AllianceInfoService.AcceptAllianceMember(userId, new CallbackContainer<string>(
            (string item) => { onDecide(item); }, (GSError error) => { onDecideError(error); })
            );
        }
        else
        {
            AllianceInfoService.RejectAllianceMember(userId, new CallbackContainer<string>(
                (string item) => { onDecide(item); }, (GSError error) => { onDecideError(error); })
            );
        }
    }

    private void onDecide(string item)
    {
        _ui.AllianceResponse();
    }

    private void onDecideError(GSError error)
    {
        _ui.AllianceResponse();
    }

    /// <summary>
    /// The dialog calls this check before sending any alliance request, not only a join.
    /// </summary>
    public bool CanJoinAlliance()
    {
        return AllianceInfoService.CanJoinAlliance();
    }
}
