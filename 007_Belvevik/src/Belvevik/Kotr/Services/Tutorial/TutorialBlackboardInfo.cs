/*
 * Entry in the tutorial blackboard. It holds IComparable extra info and value, an optional target
 * object with a screen offset, and a Next link that lets entries form a chain and starts unset.
 */
using System;
using UnityEngine;

namespace Belvevik.Kotr.Services.Tutorial
{
    public class TutorialBlackboardInfo
    {
        public TutorialBlackboardInfo(IComparable additionalInfo, IComparable value, GameObject go = null, Vector2 posOffset = default(Vector2))
        {
            AdditionalInfo = additionalInfo;
            Value = value;
            TargetGO = go;
            PositionOffset = posOffset;
            Next = null;
        }

        public IComparable AdditionalInfo { get; protected set;}
        public IComparable Value { get; set; }
        public GameObject TargetGO { get; protected set; }
        public Vector2 PositionOffset { get; protected set; }
        public TutorialBlackboardInfo Next;
    }
}
