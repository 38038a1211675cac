/*
 * Drives a province-up during level progression by asking the settlement service to handle the
 * kingdom state until one request succeeds. OnExecute records the start time and subscribes to
 * kingdom state changes. Each change, each failure callback and each 15-second quiet spell
 * triggers another HandleState request. Only the success callback ends the action, and it also
 * unsubscribes, so without a success the action keeps running.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using Logger = Belvevik.Lumberjack.Logger;

namespace Kotr.Notifications.Tasks.Actions
{
    [Category("KOTR")]
    [Description("Monitor for errors during the LevelProgression scene while a province_up is in progress")]
    public class MonitorLevelProgressionState : ActionTask
    {
        /// <summary>
        /// Action elapsed time at start or at the last request; OnUpdate measures the 15-second
        /// retry window from it.
        /// </summary>
        private float _timeOfHandleStateRequest = 0f; // Reset in OnExecute()

        public MonitorLevelProgressionState() : base() { }

        private void MarkTimeOfLastHandleStateRequest()
        {
            // elapsedTime counts from this action's start, so stored and current values compare
            // within one run.
            _timeOfHandleStateRequest = this.elapsedTime;
        }

        protected SettlementService SettlementService
        {
            get
            {
                return KotrContext.Instance == null || KotrContext.Instance.ServerContext == null ? null : KotrContext.Instance.ServerContext.Api.Services.GetService<SettlementService>();
            }
        }

        protected override string OnInit()
        {
            Logger.LogUi(LogLevel.DEBUG, "MonitorLevelProgressionState::Init");
            return null;
        }

        protected override void OnUpdate()
        {
            // Runs the base ActionTask update before the retry check.
            base.OnUpdate();

            // If we sent a HandleState request and nothing has happened in XX seconds, re-send the request.
            if (this.elapsedTime - _timeOfHandleStateRequest > 15f) // Indefinitely
            {
                // With a request sent at 10 s, this fires once elapsedTime passes 25 s. The
                // handler only re-marks the time when the state is not NoState, so under NoState
                // the check stays true and fires every frame.
                OnKingdomStateChange();
            }
        }

        protected override void OnExecute()
        {
            // Marked before subscribing, so the first timed retry comes 15 s after start.
            MarkTimeOfLastHandleStateRequest();

            RegisterProvinceEvents();
        }

        private void RegisterProvinceEvents()
        {
            Logger.LogUi(LogLevel.DEBUG, "MonitorLevelProgressionState::RegisterProvinceEvents() " + SettlementService.GetKingdomState().ToString());
            KingdomEvents.OnKingdomStateChange += OnKingdomStateChange;
        }

        private void UnregisterProvinceEvents()
        {
            KingdomEvents.OnKingdomStateChange -= OnKingdomStateChange;
        }

        private void OnKingdomStateChange()
        {
            Logger.LogUi(LogLevel.DEBUG, "MonitorLevelProgressionState::OnKingdomStateChange " + SettlementService.GetKingdomState().ToString());
            // With no state (NoState) nothing is sent, and the action keeps waiting for the next
            // change.
            if (SettlementService.GetKingdomState() != KingdomState.NoState)
            {

                // Marked before sending, so the 15-second window counts from this request.
                MarkTimeOfLastHandleStateRequest();

                // DEBUG, Must carry on until finished.
                SettlementService.HandleState(new CallbackContainer<int>(
                    (item) =>
                    {
                        Logger.LogUi(LogLevel.DEBUG, "MonitorLevelProgressionState::OnKingdomStateChange [SUCCESS] " + SettlementService.GetKingdomState().ToString());
                        // Unsubscribing before ending stops later state changes from sending
                        // further requests.
                        UnregisterProvinceEvents();
                        EndAction(true);
                    },
                    (error) =>
                    {
                        Logger.LogUi(LogLevel.ERROR, "MonitorLevelProgressionState::OnKingdomStateChange [FAILURE] " + SettlementService.GetKingdomState().ToString());
                        // A failure retries at once by rerunning the whole handler, which checks
                        // NoState again and sends a fresh request.
                        OnKingdomStateChange();
                    }));



            }

        }

    }


}
