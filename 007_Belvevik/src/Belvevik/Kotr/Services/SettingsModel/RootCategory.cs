/*
 * Data holder for one root settings entry: the circle colour, icon, title, the category it opens,
 * and lists of predicate and init function definitions. Title and both lists can be set only by
 * the constructor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belvevik.Kotr.Services.SettingsModel
{
	public class RootCategory
	{
		public RootCategory(Color circleColor, string iconName, string categoryToOpen, string title, List<BaseSettingsRowItem.FunctionDefinition> predicateFunctions, List<BaseSettingsRowItem.FunctionDefinition> initFunctions)
		{
			CircleColor = circleColor;
			IconName = iconName;
			CategoryToOpen = categoryToOpen;
			Title = title;
			PredicateFunctions = predicateFunctions;
			InitFunctions = initFunctions;
		}
		
		/// <summary>
		/// Not set by the constructor, and separate from Title. It stays null until assigned.
		/// </summary>
		public string TitleString { get; set;}
		public Color CircleColor { get; set;}
		public string IconName { get; set;}
		public string CategoryToOpen { get; set;}
		public string Title { get; private set;}
		public List<BaseSettingsRowItem.FunctionDefinition> PredicateFunctions { get; private set; }
		public List<BaseSettingsRowItem.FunctionDefinition> InitFunctions { get; private set; }
	}
}
