/*
 * Builds the single scripted UI run that the test runner plays: a storyboard of named steps whose
 * targets lead from a new-game button through tutorial-marker steps to military, shrine, paywall
 * and map-view screens. Each step is set up by chaining conditions on scene or object names, an
 * action delay, and one action such as a click, a press, a flag or a camp selection. Steps run
 * strictly in list order, one at a time. A step reached before its screen appears waits, and a
 * step whose conditions never hold halts every step after it.
 */
using UnityEngine;

namespace Belvevik.Kotr.Test
{
    public static class TestStoryRepertoire
    {
        public static TestStoryboard GetDefaultTestStory()
        {
            TestStoryboard story = new TestStoryboard();

            // Configures only an action delay; no condition, click or press target is attached to
            // this step.
            story.AddStoryStep("SendHW")
                .SetActionDelay(1.0f);   

            // This is the only step gated on a scene name. The object checked by IfGoIsActive is
            // the same object SetClickedState clicks.
            story.AddStoryStep("Start_New_Game")
                .IfSceneIs("dynamicloading")
                .IfGoIsActive("PlayNewGameButton")
                .SetActionDelay(2.0f)
                .SetClickedState("PlayNewGameButton");

            // The click target is given through IfGOActiveSetClick instead of the separate
            // IfGoIsActive plus SetClickedState pair used in the step above.
            story.AddStoryStep("ClickTutorialStart")
                .IfSceneIs("settlement")
                .SetActionDelay(1.0f)
                .IfGOActiveSetClick("TutorialIntro(Clone)/Button");         // Click Start Tutorial

            // Several later steps reuse this condition pattern and the WindowsHolder collider with
            // identical strings, so only their position in the list tells them apart.
            story.AddStoryStep("TutScreen_Collect")
                .IfGoIsActive("LowerTutorialFrame")
                .IfGoIsNotActive("ProgressLevel")
                .SetActionDelay(1.0f)
                .IfGOActiveSetClick("WindowsHolder/CenterAnchor/Collider");

            // Every ClickHereMarker step tests the same object name, so these steps differ only by
            // position and click target.
            story.AddStoryStep("ClickCollectTimber")
                .IfGoIsActive("ClickHereMarker")
                .SetActionDelay(1.0f)
                .IfGOActiveSetClick("TIMBER_PRODUCTION/ProducerDistrictMenu(Clone)/Holder/Button");

            story.AddStoryStep("TutScreen_Build")
                .IfGoIsActive("LowerTutorialFrame")
                .SetActionDelay(1.0f)
                .IfGOActiveSetClick("WindowsHolder/CenterAnchor/Collider");

            story.AddStoryStep("ClickMonasticPlot")
                .IfGoIsActive("ClickHereMarker")
                .SetActionDelay(1.0f)
                .IfGOActiveSetClick("holder MONASTIC_GARDENS/Collider");

            story.AddStoryStep("BuildMonastic")
                .IfGoIsActive("ClickHereMarker")
                .SetActionDelay(1.0f)
                .IfGOActiveSetClick("BuildGroup/Image Button");

            // Targets are full hierarchy paths from the UI root. Renaming or moving any object
            // along the path changes the string this step has to match.
            story.AddStoryStep("SpeedupMonastic")
                .IfGoIsActive("ClickHereMarker")
                .SetActionDelay(1.0f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/RightAnchorHud/QueueWindow(Clone)/Content/DraggablePanel/WidgetContainer/BuildSlotRow(Clone)/PremiumbuttonWidget(Clone)/ButtonPanel/Image Button");

            // This close-button path recurs in several later steps. Each use is a separate step,
            // so the button is clicked once per step reached.
            story.AddStoryStep("CollectMonastic")
                .IfGoIsActive("ClickHereMarker")
                .SetActionDelay(1.0f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/CenterAnchor/PopupWindow(Clone)/Holder/CloseButton");
            
            // Unlike its sibling screen steps, this one also names the collider itself as a
            // condition, clicks it through SetClickedState, and uses 2.0 instead of 1.0 as its
            // delay.
            story.AddStoryStep("tut_ClickRecruitScreen")
                .IfGoIsActive("LowerTutorialFrame")
                .IfGoIsNotActive("ProgressLevel")
                .IfGoIsActive("WindowsHolder/CenterAnchor/Collider")
                .SetActionDelay(2.0f)
                .SetClickedState("WindowsHolder/CenterAnchor/Collider");

            story.AddStoryStep("tut_OpenRecruit")
                .IfGoIsActive("ClickHereMarker")
                .SetActionDelay(1.0f)
                .IfGOActiveSetClick("UI Root (2D)/CameraSettlement/Settlement Anchor/Panel/Settlement (SettlementManager)/Districts/DistrictsFlags/KEEP/KeepDistrictMenu(Clone)/Holder/Button");

            // This step and the next set the press state of the same plus button, first to true
            // and then to false. The button is therefore held from this step until the next one
            // runs, a span that also depends on the next step's 3f delay and the 0.25 s tick gate.
            story.AddStoryStep("Tut Start Increase Recruit Nmbrs")
                .IfGoIsActive("ClickHereMarker")
                .IfGoIsActive("UI Root (2D)/CameraUI/CenterAnchor/MilitaryScreen(Clone)/02_RecruitDisbandGroup/RecruitPanel(Clone)/DigitScrollList/DigitWidgetContainer/2/LowerGroup/RecruitView/NumberInput/NumberInput(Clone)/ButtonRow/2_PlusButton")
                .SetActionDelay(2f)
                .SetPressState("UI Root (2D)/CameraUI/CenterAnchor/MilitaryScreen(Clone)/02_RecruitDisbandGroup/RecruitPanel(Clone)/DigitScrollList/DigitWidgetContainer/2/LowerGroup/RecruitView/NumberInput/NumberInput(Clone)/ButtonRow/2_PlusButton", true);

            story.AddStoryStep("Tut Stop Increase Recruit Nmbrs")
                .IfGoIsActive("ClickHereMarker")
                .IfGoIsActive("UI Root (2D)/CameraUI/CenterAnchor/MilitaryScreen(Clone)/02_RecruitDisbandGroup/RecruitPanel(Clone)/DigitScrollList/DigitWidgetContainer/2/LowerGroup/RecruitView/NumberInput/NumberInput(Clone)/ButtonRow/2_PlusButton")
                .SetActionDelay(3f)
                .SetPressState("UI Root (2D)/CameraUI/CenterAnchor/MilitaryScreen(Clone)/02_RecruitDisbandGroup/RecruitPanel(Clone)/DigitScrollList/DigitWidgetContainer/2/LowerGroup/RecruitView/NumberInput/NumberInput(Clone)/ButtonRow/2_PlusButton", false);

            story.AddStoryStep("Tut_ClickRecruit")
                .IfGoIsActive("ClickHereMarker")
                .SetActionDelay(1.0f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/CenterAnchor/MilitaryScreen(Clone)/02_RecruitDisbandGroup/RecruitPanel(Clone)/DigitScrollList/DigitWidgetContainer/2/LowerGroup/RecruitView/TroopStateButton/TroopStateButton(Clone)/TimeButtonHolder/TimeButton(Clone)/Button");

            // Uses the same strings as tut_ClickMerekScreen below; the two differ only in name and
            // position.
            story.AddStoryStep("tut_ClickOrcScreen")
                .IfGoIsActive("LowerTutorialFrame")
                .IfGoIsNotActive("ProgressLevel")
                .SetActionDelay(1.0f)
                .IfGOActiveSetClick("WindowsHolder/CenterAnchor/Collider");

            story.AddStoryStep("tut_ClickMerekScreen")
                .IfGoIsActive("LowerTutorialFrame")
                .IfGoIsNotActive("ProgressLevel")
                .SetActionDelay(1.0f)
                .IfGOActiveSetClick("WindowsHolder/CenterAnchor/Collider");

            // The world-map button is given here by bare name, while EnterRealmView later reaches
            // a WorldmapButton by full path.
            story.AddStoryStep("Tut_SwitchToWorld")
                .IfGoIsActive("ClickHereMarker")
                .SetActionDelay(2.0f)
                .IfGOActiveSetClick("WorldmapButton");

            // Takes an argument instead of a path. Its 5.0 delay is the longest given to any
            // ClickHereMarker step.
            story.AddStoryStep("Tut_SelectOrc")
                .IfGoIsActive("ClickHereMarker")
                .SetActionDelay(5.0f)
                .SetNearbyOrcCampClick(1);

            story.AddStoryStep("Tut_AttackOrc")
                .IfGoIsActive("ClickHereMarker")
                .SetActionDelay(1.0f)
                .IfGOActiveSetClick("AttackButton");

            story.AddStoryStep("tut_marek_travel_screen")
                .IfGoIsActive("LowerTutorialFrame")
                .SetActionDelay(1.0f)
                .IfGOActiveSetClick("WindowsHolder/CenterAnchor/Collider");

            story.AddStoryStep("tut_advisor_screen")
                .IfGoIsActive("LowerTutorialFrame")
                .SetActionDelay(1.0f)
                .IfGOActiveSetClick("WindowsHolder/CenterAnchor/Collider");

            story.AddStoryStep("Tut_ClickQuests")
                .IfGoIsActive("ClickHereMarker")
                .SetActionDelay(1.0f)
                .IfGOActiveSetClick("QuestsButton/ToggleButton");

            // The second argument is one comma-separated string of child names with no spaces. A
            // child of CompleteGroup whose name appears in that list is excluded from the click.
            story.AddStoryStep("Collect_QuestReward") 
                .IfGoIsActive("QuestsScreen(Clone)")
                .SetActionDelay(1.0f)
                .SetClickedStateOfChildNotInBlacklist(
                    "UI Root (2D)/CameraUI/CenterAnchor/QuestsScreen(Clone)/Holder/RightSide/CompleteGroup"
                    ,"CompletedLabel,CompletedText,DescriptionText,TickMark");

            // From this step to the end of the list, no step adds an If condition. This one also
            // clicks its close button through a plain SetClickedState.
            story.AddStoryStep("Tut_CloseQuestsScreen")
                .SetActionDelay(1.0f)
                .SetClickedState("UI Root (2D)/CameraUI/CenterAnchor/QuestsScreen(Clone)/Holder/CloseButton");

            // Uses a short path starting at PopupWindow(Clone), not the full UI Root path that the
            // other popup close steps use.
            story.AddStoryStep("UnlockMobileCommanderScreen")
                .SetActionDelay(2f)
                .IfGOActiveSetClick("PopupWindow(Clone)/Holder/CloseButton");

            //Hack - gold collect box blocking view
            story.AddStoryStep("Levelup2Gold")
                .SetActionDelay(2f)
                .IfGOActiveSetClick("NetworkGoldButton");

            story.AddStoryStep("CloseArmyAttacked")
                .SetActionDelay(1f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/CenterAnchor/BattleReport(Clone)/Contents/CloseButton");

            story.AddStoryStep("ClickCmdLootInBar")
                .SetActionDelay(1f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/BottomLeftAnchorHud/AdditiveSceneHudMover/HUDCommandersBar/PanelArea/Holder/HUDCommanderStatusButton(Clone)/Panel/LootIdleChestGroup/CommanderButton");

            story.AddStoryStep("HitCollectLootBtn")
                .SetActionDelay(1f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/CenterAnchor/CollectLootScreen(Clone)/Button");

            // The military side button is opened again before each slideout entry: here, in
            // OpenShrines, and in the V2 and V3 steps. Each of these is followed by a step that
            // clicks an entry under SlideoutMenuHolder/Grid.
            story.AddStoryStep("ClickMilitarySideBtn")
                .SetActionDelay(1f)
                .IfGOActiveSetClick("SideIconBar/RadioButtonRoot/1_MilitarySlidingMenu");

            story.AddStoryStep("OpenCmdScreen") 
                .SetActionDelay(1f)
                .IfGOActiveSetClick("SideIconBar/RadioButtonRoot/1_MilitarySlidingMenu/SlideoutMenuHolder/Grid/01-Commanders");

            // Neither this step nor the dunno step calls SetActionDelay, so both keep the delay a
            // TestStoryAction has when none is set.
            story.AddStoryStep("OpenMerek")
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/CenterAnchor/CommandersScreen(Clone)/02_RosterPanelGroup/CommanderRosterPanel(Clone)/DigitScrollList/DigitWidgetContainer/2/ReverseOverlay/RosterManagementWidget(Clone)/RosteredView/View");

            story.AddStoryStep("OpenCmdInfoScreen")   
                .SetActionDelay(2f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/CenterAnchor/CommandersScreen(Clone)/03_ArmiesPanelGroup/CommanderArmyPanel(Clone)/CommanderVisuals/CommanderVisuals(Clone)/InfoButton");

            story.AddStoryStep("WaitOnCmdInfoScreen")
                .SetActionDelay(3f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/CenterAnchor/PopupWindow(Clone)/Holder/CloseButton");

            story.AddStoryStep("dunno")
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/CenterAnchor/CommandersScreen(Clone)/03_ArmiesPanelGroup/CommanderArmyPanel(Clone)/CommanderStatusHolder/CommanderStatus(Clone)/InjuredGroup/TimeButtonHolder/TimeButton(Clone)/Button");

            story.AddStoryStep("CloseCmdScreen")
                .SetActionDelay(1f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/CenterAnchor/CommandersScreen(Clone)/01_PanelGroup/CloseButton");

            story.AddStoryStep("OpenShrines") 
                .SetActionDelay(0.5f)
                .IfGOActiveSetClick("SideIconBar/RadioButtonRoot/1_MilitarySlidingMenu");

            // This entry name has spaces around the hyphen, as does 03 - Defences, unlike
            // 01-Commanders and 02-Troops.
            story.AddStoryStep("SwitchToShrinesList") 
                .SetActionDelay(1f)
                .IfGOActiveSetClick("SideIconBar/RadioButtonRoot/1_MilitarySlidingMenu/SlideoutMenuHolder/Grid/04 - Shrines");

            story.AddStoryStep("CloseShrinesView")
                .SetActionDelay(2f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/CenterAnchor/ShrineWindow(Clone)/CloseButton");

            story.AddStoryStep("ClickMilitarySideBtnV2")
                .SetActionDelay(1f)
                .IfGOActiveSetClick("SideIconBar/RadioButtonRoot/1_MilitarySlidingMenu");

            story.AddStoryStep("ClickTroopsIcon")
                .SetActionDelay(1f)
                .IfGOActiveSetClick("SideIconBar/RadioButtonRoot/1_MilitarySlidingMenu/SlideoutMenuHolder/Grid/02-Troops");

            // The watchmen and archer info paths differ only by the container index, 3 versus 4;
            // the recruit steps earlier used index 2.
            story.AddStoryStep("ClickWatchmenInfo") 
                .SetActionDelay(1f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/CenterAnchor/MilitaryScreen(Clone)/02_RecruitDisbandGroup/RecruitPanel(Clone)/DigitScrollList/DigitWidgetContainer/3/TitleBar/NameInfoWidget(Clone)/InfoButton");

            story.AddStoryStep("CloseWatchmenInfo")
                .SetActionDelay(1f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/CenterAnchor/PopupWindow(Clone)/Holder/CloseButton");

            story.AddStoryStep("ClickArcherInfo")
                .SetActionDelay(1f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/CenterAnchor/MilitaryScreen(Clone)/02_RecruitDisbandGroup/RecruitPanel(Clone)/DigitScrollList/DigitWidgetContainer/4/TitleBar/NameInfoWidget(Clone)/InfoButton");

            story.AddStoryStep("CloseArcherInfo")
                .SetActionDelay(1f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/CenterAnchor/PopupWindow(Clone)/Holder/CloseButton");

            story.AddStoryStep("CloseRecruitScreen")
                .SetActionDelay(1f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/CenterAnchor/MilitaryScreen(Clone)/01_PanelGroup/CloseButton");

            story.AddStoryStep("OpenPaywall")
                .SetActionDelay(1f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/TopRightAnchorHud/AdditiveSceneHudMover/StatusDisplaysHolder/DigitWidgetRow/GoldChestHud");

            story.AddStoryStep("ClosePaywall")
                .SetActionDelay(3f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/CenterAnchor/BuyGoldScreen(Clone)/CommonGroup/Header/CloseButton");

            // The only step configured with a flag instead of a click or press target.
            story.AddStoryStep("SetSettlementFullyBuilt")
                .SetActionDelay(1f)
                .SetSettlementFullyBuiltFlag(true);

            // This step and the next target the identical ProvinceButton path; only their names
            // and delays (2f, then 4f) tell them apart.
            story.AddStoryStep("GotoVinlandView")  
                .SetActionDelay(2f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/BottomRightAnchorHud/CraftingSceneHudMover/SceneSelect/Panel/ProvinceButton");

            story.AddStoryStep("LeaveVinlandView")  
                .SetActionDelay(4f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/BottomRightAnchorHud/CraftingSceneHudMover/SceneSelect/Panel/ProvinceButton");

            // The realm and settlement steps click sibling buttons directly under SceneSelect, one
            // path level above the Panel that holds ProvinceButton.
            story.AddStoryStep("EnterRealmView")  
                .SetActionDelay(1f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/BottomRightAnchorHud/CraftingSceneHudMover/SceneSelect/WorldmapButton");

            story.AddStoryStep("EnterSettlementView")  
                .SetActionDelay(3f)
                .IfGOActiveSetClick("UI Root (2D)/CameraUI/BottomRightAnchorHud/CraftingSceneHudMover/SceneSelect/SettlementButton");

            story.AddStoryStep("ClickMilitarySideBtnV3")
                .SetActionDelay(1f)
                .IfGOActiveSetClick("SideIconBar/RadioButtonRoot/1_MilitarySlidingMenu");

            story.AddStoryStep("OpenDefences")
                .SetActionDelay(2f)
                .IfGOActiveSetClick("SideIconBar/RadioButtonRoot/1_MilitarySlidingMenu/SlideoutMenuHolder/Grid/03 - Defences");


            // The storyboard's constructor has already stamped the time, so its first step can run
            // no sooner than 0.25 s of level time after this call.
            return story;
        }

    }
}
