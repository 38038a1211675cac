/*
 * Settings category model built from JSON. FromJson reads the id and title, then builds one row
 * item per entry in "items", choosing the row type from each entry's "type" string. Entries with
 * an unknown type are logged and left out. Any exception, such as a missing field, is logged
 * together with the input JSON and rethrown.
 */
using System;
using System.Collections.Generic;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Services.SettingsModel
{
	public class Category
	{
		public Category(string categoryID, string categoryTitleString, List<BaseSettingsRowItem> items)
		{
			CategoryID = categoryID;
			CategoryTitleString = categoryTitleString;
			Items = items;
		}
		
		public string CategoryID { get; set;}
		public string CategoryTitleString { get; set;}
		public List<BaseSettingsRowItem> Items { get; set;}
		
		/// <summary>
		/// Expects the fields "category", "category_title" and "items", where "items" is a list of
		/// nodes that each have a "type".
		/// </summary>
		public static Category FromJson(JsonNode inputNode)
		{
			try
			{
				var categoryID = inputNode.GetField("category").str;
				var categoryTitle = inputNode.GetField("category_title").str;

				var items = new List<BaseSettingsRowItem>();
				var itemNodes = inputNode.GetField("items");
				foreach(JsonNode itemNode in itemNodes.list)
				{
					var type = (itemNode.GetField("type").str);
					// Recognized types are slider, title, checkbox, button, two_buttons and
					// radioOptions. Each entry is parsed by that row class's own FromJson.
					switch(type)
					{
					case "slider":
						items.Add(SliderSettingsRowItem.FromJson(itemNode));
						break;
					case "title":
						items.Add(TitleSettingsRowItem.FromJson(itemNode));
						break;
					case "checkbox":
						items.Add(CheckboxSettingsRowItem.FromJson(itemNode));
						break;
					case "button":
						items.Add(ButtonSettingsRowItem.FromJson(itemNode));
						break;
					case "two_buttons":
						items.Add(TwoButtonSettingsRowItem.FromJson(itemNode));
						break;
					case "radioOptions":
						items.Add(RadioOptionsSettingsRowItem.FromJson(itemNode));
						break;
					// An unknown type skips the entry, so the category still loads with the
					// remaining items.
					default:
						UnityEngine.Debug.LogError("!!!!!! You forgot to add type:" + type + " to Category.cs !!!!!!");
						break; 
					}
				}
				
				return new Category(categoryID, categoryTitle, items);
			}
			catch(Exception ex)
			{
				// The failure is logged with the full input node and then rethrown, so the caller
				// still sees the parse as failed.
				Logger.LogUi(LogLevel.ERROR, string.Format("Exception thrown parsing settings model category node.\nInput json::{0}\nException thrown::{1}", inputNode.ToString(), ex.ToString()));
				throw ex;
			}
		}
	}
}
