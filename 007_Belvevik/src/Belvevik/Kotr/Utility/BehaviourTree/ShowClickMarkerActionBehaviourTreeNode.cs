/*
 * Behaviour tree leaf that places the tutorial click marker over a blackboard target. It finds a
 * camera by depth and uses it to project the target's world position to screen pixels. It passes
 * that point, the entry's offset, the arrow position and the circle flag to the manager. While the
 * target or camera is missing, it reports running and tries again on later ticks.
 */
using Belvevik.Kotr.Services.Tutorial;
using UnityEngine;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class ShowClickMarkerActionBehaviourTreeNode : IBehaviourTreeNode
    {
        private string _targetFieldName;
        private System.IComparable _additionalInfo;
        private TutorialManager.TutorialArrowPosition _arrowPosition;
        private bool _showCircle;

        private TutorialManager _manager;
        private Camera _cam;
        /// <summary>
        /// Compared with each camera's depth to pick the projection camera.
        /// </summary>
        private int _cameraDepthId;

        public ShowClickMarkerActionBehaviourTreeNode(TutorialManager manager,
                                                      string targetFieldName,
                                                      System.IComparable additionalInfo,
                                                      TutorialManager.TutorialArrowPosition arrowPosition,
                                                      bool showCircle,
                                                      int cameraDepthId)
        {
            _manager = manager;
            _targetFieldName = targetFieldName;
            _additionalInfo = additionalInfo;
            _arrowPosition = arrowPosition;
            _showCircle = showCircle;
            _cam = null;
            _cameraDepthId = cameraDepthId;

            FindCamera();
        }

        /// <summary>
        /// Scans Camera.allCameras; if several share the depth, the last one listed wins. _cam
        /// stays null when none match, so Update retries.
        /// </summary>
        void FindCamera()
        {
            Camera[] cams = Camera.allCameras;
            foreach (Camera cam in cams)
            {
                if (cam.depth == _cameraDepthId)
                {
                    _cam = cam;
                }
            }
        }

        public BehaviourState Update()
        {
            TutorialBlackboardInfo clientBlackboard = _manager.GetBlackboardInfoFromValues(_targetFieldName, _additionalInfo);

            if (clientBlackboard != null)
            {
                if (clientBlackboard.TargetGO != null)
                {
                    if(null == _cam)
                    {
                        FindCamera();
                    }
                    if(null != _cam)
                    {
                        // The z depth from WorldToScreenPoint is dropped by the conversion to
                        // Vector2.
                        Vector2 screenPos = _cam.WorldToScreenPoint(clientBlackboard.TargetGO.transform.position);
                        _manager.DisplayClickMarker(screenPos, clientBlackboard.PositionOffset, _arrowPosition, _showCircle);
                        return BehaviourState.BTN_SUCCESS;
                    }

                    return BehaviourState.BTN_RUNNING;
                }

                return BehaviourState.BTN_RUNNING;
            }

            // Having no blackboard entry for the field counts as success, so the tree moves on
            // without a marker.
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
