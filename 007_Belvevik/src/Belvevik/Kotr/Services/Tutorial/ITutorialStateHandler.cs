using System;
using UnityEngine;

/// <summary>
/// A source of one tutorial blackboard entry: TutorialManager copies Value into the entry named
/// FieldName (and AdditionalInfo) on each tick, and points its markers at AttachedObject shifted
/// by PositionOffset.
/// </summary>
public interface ITutorialStateHandler
{
    string FieldName { get; }
    IComparable AdditionalInfo { get; }
    IComparable Value { get; }
    GameObject AttachedObject { get; }
    Vector2 PositionOffset { get; }
}
