/*
 * Behaviour tree leaf that freezes map input and converts the model tile of the PVE camp at the
 * configured level to screen pixels. It shows a circled click marker there with no offset and
 * succeeds on the same tick. Unlike the pan-to-camp node, it waits for nothing.
 */
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services.Tutorial;
using UnityEngine;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class ShowClickMarkerOnPVECampActionBehaviourTreeNode : IBehaviourTreeNode
    {
        private TutorialManager _tutorialManager;
        private int _campLevel;
        private TutorialManager.TutorialArrowPosition _arrowPosition;
        
        public ShowClickMarkerOnPVECampActionBehaviourTreeNode(TutorialManager manager, int pveCampLevel,TutorialManager.TutorialArrowPosition arrowPosition)
        {
            _tutorialManager = manager;
            _campLevel = pveCampLevel;
            _arrowPosition = arrowPosition;
        }
        
        public BehaviourState Update()
        {
            MapControl.TriggerFreezeUserMapInteraction(true);
            MapPoint campMapPoint = _tutorialManager.GetModelTilePositionForPVECamp(_campLevel);
            Vector2 campPos = MapTouchCapture.GetScreenPXforModelTile(campMapPoint);
            // The Vector2.zero offset puts the marker directly on the converted point.
            _tutorialManager.DisplayClickMarker(campPos, Vector2.zero, _arrowPosition, true);
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
