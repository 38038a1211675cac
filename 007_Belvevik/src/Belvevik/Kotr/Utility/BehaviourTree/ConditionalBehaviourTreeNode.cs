/*
 * Compares a blackboard value with a fixed value and succeeds or fails on the result each update.
 * The value is fetched from the manager by field name and extra info, and it is asked again on
 * every update. No state is kept, so ResetState does nothing.
 */
using System;
using UnityEngine;
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class ConditionalBehaviourTreeNode<T, AdditonalInfoType> : IBehaviourTreeNode
		where T : IComparable
			where AdditonalInfoType: IComparable
	{
		protected string _fieldName;
		protected ConditionalTreeNodeComparisonType _comparisonType;
		protected T _comparisonValue;
		protected AdditonalInfoType _additionalInfoValue;
		protected IBehaviourTreeManager _manager;

		public
		ConditionalBehaviourTreeNode(IBehaviourTreeManager manager, string fieldName, ConditionalTreeNodeComparisonType comparisonType, T comparisonValue, AdditonalInfoType additionalInfo)
		{
			_fieldName = fieldName;
			_comparisonType = comparisonType;
			_comparisonValue = comparisonValue;
			_additionalInfoValue = additionalInfo;
			_manager = manager;
		}

		public virtual BehaviourState Update()
		{
			return Evaluate() ? BehaviourState.BTN_SUCCESS : BehaviourState.BTN_FAILURE;
		}

		public virtual void ResetState()
		{

		}

		protected bool Evaluate()
		{
			object valueObject = _manager.GetValueFromBlackboard(_fieldName, _additionalInfoValue);
			// A missing value fails every comparison, NOT_EQUAL included.
			if(valueObject == null) {
				return false;
			}
			// The cast throws InvalidCastException if the stored value is not a T, for example a
			// boxed int when T is float.
			T valueToCompareWith = (T)valueObject;
			T comparisonValue = _comparisonValue;

			// Equality uses Equals and ordering uses CompareTo. For a value of 5 against 3,
			// GREATER_THAN and GREATER_THAN_OR_EQUAL are true and EQUAL is false. An unknown
			// comparison type fails.
			bool equalResult = valueToCompareWith.Equals(comparisonValue);
			int comparisonResult = valueToCompareWith.CompareTo(comparisonValue);
			switch(_comparisonType)
			{
				case ConditionalTreeNodeComparisonType.EQUAL:
					return equalResult;

				case ConditionalTreeNodeComparisonType.GREATER_THAN:
					return comparisonResult > 0;

				case ConditionalTreeNodeComparisonType.GREATER_THAN_OR_EQUAL:
					return comparisonResult > 0 || equalResult;

				case ConditionalTreeNodeComparisonType.LESS_THAN:
					return comparisonResult < 0;

				case ConditionalTreeNodeComparisonType.LESS_THAN_OR_EQUAL:
					return comparisonResult < 0 || equalResult;

				case ConditionalTreeNodeComparisonType.NOT_EQUAL:
					return equalResult == false;
				default:
					return false;
			}
		}
	}
}
