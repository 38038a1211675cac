using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using UnityEngine;

namespace Belvevik.Kotr.Services.SettingsModel {
	/// <summary>
	/// Base class for the rows that are presented upon the Settings Screen.
	/// </summary>
	public abstract class BaseSettingsRowItem {
		protected BaseSettingsRowItem() {}

		/// <summary>
		/// The name of the prefab to load to create this settings row.
		/// </summary>
		public string PrefabName { get; protected set; }

		/// <summary>
		/// A list of functions that need to be called to localize the GUI of this row.
		/// </summary>
		public List<FunctionDefinition> LocalizationFunctions { get; protected set; }

		/// <summary>
		/// A list of callback functions that serve as the callbacks for GUI interaction.
		/// </summary>
		public List<FunctionDefinition> CallbackFunctions { get; protected set; }

		/// <summary>
		/// The initialization functions to be called. This will either be reading the game config or the game/player preferences.
		/// </summary>
		public List<FunctionDefinition> InitializationFunctions { get; protected set; }

		/// <summary>
		/// A list of functions that serve as the boolean conditions for displaying this row.
		/// </summary>
		public List<FunctionDefinition> PredicateFunctions { get; protected set; }
		
		/// <summary>
		/// Common code to parse arrays of callback/initializtion functions from JSON.
		/// </summary>
		/// <param name="inputNode">JsonNode representing the whole function definition node.</param>
		/// <param name="localizationFunctions">The array of parsed localization functions.</param>
		/// <param name="callbackFunctions">The array of parsed callback functions.</param>
		/// <param name="initializationFunctions">The array of parsed initialization functions.</param>
		/// <param name="predicateFunctions">The array of parsed predicate functions.</param>
		protected static void ParseAllFunctions(JsonNode inputNode,
												out List<FunctionDefinition> localizationFunctions,
												out List<FunctionDefinition> callbackFunctions,
												out List<FunctionDefinition> initializationFunctions,
												out List<FunctionDefinition> predicateFunctions) {
			// Each list is empty, not null, when its field is missing, so callers can iterate the
			// result without a null check.
			localizationFunctions    = ParseFunctions(inputNode, "localize_functions");
			callbackFunctions        = ParseFunctions(inputNode, "callback_functions");
			initializationFunctions  = ParseFunctions(inputNode, "initialization_functions");
			predicateFunctions       = ParseFunctions(inputNode, "predicate_functions");
		}

		/// <summary>
		/// Common code to parse function definitions from a JsonNode.
		/// </summary>
		/// <param name="baseNode">The node above the function declarations.</param>
		/// <param name="childName">The name of the field that contains the function declarations.</param>
		/// <returns>List of functions to call.</returns>
		public static List<FunctionDefinition> ParseFunctions(JsonNode baseNode, string childName) {
			// A list is always returned, even when the field is absent or no entry parses, and an
			// entry without a string "name" is logged and dropped.
			List<FunctionDefinition> functions = new List<FunctionDefinition>();

			if (baseNode.HasField(childName)) {
				JsonNode functionsNode = baseNode.GetField(childName);
				foreach (JsonNode node in functionsNode.list) {
					string name = string.Empty;
					// Functions declared without "params" are called with zero arguments, not a
					// null array.
					object[] arguments = new object[0]; // Empty array

					if (node.HasField("name") && node.GetField("name").type == Newtonsoft.Json.Linq.JTokenType.String) {
						name = node.GetField("name").str;
						
						// Grab function arguments, if they exist
						if (node.HasField("params")) {
							ArrayList paramNodes = node.GetField("params").list;
							// The array is sized to the declared parameter count, so a parameter
							// missing "type" or "value", or with an unrecognised type, leaves a
							// null at that position instead of shifting later arguments.
							arguments = new object[paramNodes.Count];

							for (int i = 0; i != paramNodes.Count; ++i) {
								JsonNode paramNode = (JsonNode)paramNodes[i];

								if (paramNode.HasField("type") && paramNode.HasField("value")) {
									JsonNode valueNode = paramNode.GetField("value");

									// Type names are matched case-sensitively. Any type outside
									// these five leaves the slot null without logging.
									switch (paramNode.GetField("type").str) {
										case "string": arguments[i] = valueNode.str; break;
										case "int":    arguments[i] = valueNode.i;   break;
										case "float":  arguments[i] = valueNode.f;   break;
										case "double": arguments[i] = valueNode.d;   break;
										case "bool":   arguments[i] = valueNode.b;   break;
									}
								}
							}
						}

						// Add composed function definition to list
						functions.Add(new FunctionDefinition(name, arguments));
					} else {
						// Only this entry is skipped. Parsing continues with the remaining
						// function definitions.
						Logger.LogUi(LogLevel.ERROR, string.Format("'name' field of a function definition does not exist/is not a string\n{0}", node.ToString()));
					}
				} 
			}

			return functions;
		}

		/// <summary>
		/// Convenience class for bundling up the name of a function with the arguments to provide to it when called.
		/// </summary>
		public class FunctionDefinition {
			public FunctionDefinition(string functionName, object[] arguments) {
				FunctionName = functionName;
				Arguments = arguments;
			}

			public string FunctionName  { get; set; }
			public object[] Arguments { get; set; }
		}
	}
		
	/// <summary>
	/// Button row whose prefab defaults to RowButtonWidget but can be overridden per row through
	/// params.prefab_name.
	/// </summary>
	public class ButtonSettingsRowItem : BaseSettingsRowItem {
		public ButtonSettingsRowItem(RowButtonWidget.Params newParams,
									 List<FunctionDefinition> localizationFunctions,
									 List<FunctionDefinition> callbackFunctions,
									 List<FunctionDefinition> initializationFunctions, 
									 List<FunctionDefinition> predicateFunctions, 
									 string prefabName) {
			Params = newParams;
			LocalizationFunctions = localizationFunctions;
			CallbackFunctions = callbackFunctions;
			InitializationFunctions = initializationFunctions;
			PredicateFunctions = predicateFunctions;
			PrefabName = prefabName;
		}

		public RowButtonWidget.Params Params { get; private set; }

		/// <summary>
		/// A missing "text", "params" or "params.button_text" throws inside the try, so a malformed
		/// row is logged and returns null rather than failing the whole model.
		/// </summary>
		public static ButtonSettingsRowItem FromJson(JsonNode inputNode) {
			try {
				string title = inputNode.GetField("text").str;
				JsonNode paramsNode = inputNode.GetField("params");
				string buttonText = paramsNode.GetField("button_text").str;
				// A row without "prefab_name" falls back to this default.
				string prefabName = "RowButtonWidget"; // Default
				if (paramsNode.HasField("prefab_name")) {
					prefabName = paramsNode.GetField("prefab_name").str;
				}

				// Parse all function definitions
				List<FunctionDefinition> localizationFunctions;
				List<FunctionDefinition> callbackFunctions;
				List<FunctionDefinition> initializationFunctions;
				List<FunctionDefinition> predicateFunctions;
				ParseAllFunctions(inputNode, out localizationFunctions, out callbackFunctions, out initializationFunctions, out predicateFunctions);

				// Record parsed function definitions to the top level parms.
				return new ButtonSettingsRowItem(new RowButtonWidget.Params() { TextId = title, ButtonTextId = buttonText }, localizationFunctions, callbackFunctions, initializationFunctions, predicateFunctions, prefabName);
			} catch (Exception e) {
				Logger.LogUi(LogLevel.ERROR, string.Format("Exception found whilst trying to parse settings row of type 'button'\nJSON of node::{0}\nException thrown::{1}",inputNode.ToString(), e.ToString()));
				// Callers receive null for a malformed row and must handle it.
				return null;
			}
		}
	}

	/// <summary>
	/// Checkbox row that always uses the RowCheckboxWidget prefab. Only "text" is required, and all
	/// four function lists may be absent.
	/// </summary>
	public class CheckboxSettingsRowItem : BaseSettingsRowItem {
		public CheckboxSettingsRowItem(RowCheckboxWidget.Params newParams,
		                               List<FunctionDefinition> localizationFunctions,
		                               List<FunctionDefinition> callbackFunctions,
		                               List<FunctionDefinition> initializationFunctions,
		                               List<FunctionDefinition> predicateFunctions) {
			Params = newParams;
			LocalizationFunctions = localizationFunctions;
			CallbackFunctions = callbackFunctions;
			InitializationFunctions = initializationFunctions;
			PredicateFunctions = predicateFunctions;
			PrefabName = "RowCheckboxWidget";
		}

		public RowCheckboxWidget.Params Params { get; private set; }

		/// <summary>
		/// Returns null and logs when "text" is missing.
		/// </summary>
		public static CheckboxSettingsRowItem FromJson(JsonNode inputNode) {
			try {
				string title = inputNode.GetField("text").str;

				// Parse all function definitions
				List<FunctionDefinition> localizationFunctions;
				List<FunctionDefinition> callbackFunctions;
				List<FunctionDefinition> initializationFunctions;
				List<FunctionDefinition> predicateFunctions;
				ParseAllFunctions(inputNode, out localizationFunctions, out callbackFunctions, out initializationFunctions, out predicateFunctions);

				// Record parsed function definitions to the top level parms.
				return new CheckboxSettingsRowItem(new RowCheckboxWidget.Params(title), localizationFunctions, callbackFunctions, initializationFunctions, predicateFunctions);
			} catch (Exception e) {
				Logger.LogUi(LogLevel.ERROR, string.Format("Exception found whilst trying to parse settings row of type 'checkbox'\nJSON of node::{0}\nException thrown::{1}", inputNode.ToString(), e.ToString()));
				return null;
			}
		}
	}

	/// <summary>
	/// Row of radio options, one per entry in params.button_names.
	/// </summary>
	public class RadioOptionsSettingsRowItem : BaseSettingsRowItem {
		public RadioOptionsSettingsRowItem(RowRadioOptionsWidget.Params newParams,
		                                    List<FunctionDefinition> localizationFunctions,
		                                    List<FunctionDefinition> callbackFunctions,
		                                    List<FunctionDefinition> initializationFunctions,
		                                    List<FunctionDefinition> predicateFunctions) {
			Params = newParams;
			LocalizationFunctions = localizationFunctions;
			CallbackFunctions = callbackFunctions;
			InitializationFunctions = initializationFunctions;
			PredicateFunctions = predicateFunctions;
			PrefabName = "RowRadioOptionsWidget";
		}

		public RowRadioOptionsWidget.Params Params { get; private set; }

		public static RadioOptionsSettingsRowItem FromJson(JsonNode inputNode) {
			try {
				string title 			 = inputNode.GetField("text").str;
				JsonNode paramsNode		 = inputNode.GetField("params");
				// Entries are copied in JSON order, so an option's index here is its position in
				// "button_names".
				string[] buttonArray	 = new string[paramsNode.GetField("button_names").list.Count];
				int buttonCount = 0;
				foreach (object obj in paramsNode.GetField("button_names").list) {
					// An entry that is not a JsonNode fails the cast, and the whole row is then
					// logged and returned as null.
					buttonArray[buttonCount++] = ((JsonNode)obj).str;
				}

				// Parse all function definitions
				List<FunctionDefinition> localizationFunctions;
				List<FunctionDefinition> callbackFunctions;
				List<FunctionDefinition> initializationFunctions;
				List<FunctionDefinition> predicateFunctions;
				ParseAllFunctions(inputNode, out localizationFunctions, out callbackFunctions, out initializationFunctions, out predicateFunctions);

				// Record parsed function definitions to the top level parms.
				return new RadioOptionsSettingsRowItem(new RowRadioOptionsWidget.Params() { TextId = title, ButtonText = buttonArray }, localizationFunctions, callbackFunctions, initializationFunctions, predicateFunctions);
			} catch (Exception e) {
				Logger.LogUi(LogLevel.ERROR, string.Format("Exception found whilst trying to parse settings row of type 'RadioOptions'\nJSON of node::{0}\nException thrown::{1}", inputNode.ToString(), e.ToString()));
				return null;
			}		}
	}

	/// <summary>
	/// Slider row built from params "min", "max" and "steps". All three are required, and none are
	/// checked against each other here.
	/// </summary>
	public class SliderSettingsRowItem : BaseSettingsRowItem {
		public SliderSettingsRowItem(RowSliderWidget.Params newParams,
		                             List<FunctionDefinition> localizationFunctions,
		                             List<FunctionDefinition> callbackFunctions,
		                             List<FunctionDefinition> initializationFunctions,
		                             List<FunctionDefinition> predicateFunctions) {
			Params = newParams;
			LocalizationFunctions = localizationFunctions;
			CallbackFunctions = callbackFunctions;
			InitializationFunctions = initializationFunctions;
			PredicateFunctions = predicateFunctions;
			PrefabName = "RowSliderWidget";
		}

		public RowSliderWidget.Params Params { get; private set; }

		/// <summary>
		/// A missing "text", "params", "min", "max" or "steps" makes this log and return null.
		/// </summary>
		public static SliderSettingsRowItem FromJson(JsonNode inputNode) {
			try {
				string title = inputNode.GetField("text").str;
				JsonNode paramsNode = inputNode.GetField("params");
				float min = paramsNode.GetField("min").f;
				float max = paramsNode.GetField("max").f;
				int steps = paramsNode.GetField("steps").i;

				// Parse all function definitions
				List<FunctionDefinition> localizationFunctions;
				List<FunctionDefinition> callbackFunctions;
				List<FunctionDefinition> initializationFunctions;
				List<FunctionDefinition> predicateFunctions;
				ParseAllFunctions(inputNode, out localizationFunctions, out callbackFunctions, out initializationFunctions, out predicateFunctions);

				// Record parsed function definitions to the top level parms.
				return new SliderSettingsRowItem(new RowSliderWidget.Params(title, min, max, steps), localizationFunctions, callbackFunctions, initializationFunctions, predicateFunctions);
			} catch (Exception e) {
				Logger.LogUi(LogLevel.ERROR, string.Format("Exception found whilst trying to parse settings row of type 'slider'\nJSON of node::{0}\nException thrown::{1}", inputNode.ToString(), e.ToString()));
				return null;
			}
		}
	}

	/// <summary>
	/// Static heading row. CallbackFunctions, InitializationFunctions and PredicateFunctions stay
	/// null on this type, so code that reads them must allow for that.
	/// </summary>
	public class TitleSettingsRowItem : BaseSettingsRowItem {
		public TitleSettingsRowItem(RowTitleWidget.Params newParams, List<FunctionDefinition> localizationFunctions) {
			Params = newParams;
			LocalizationFunctions = localizationFunctions;
			PrefabName = "RowTitleWidget";
		}

		public RowTitleWidget.Params Params { get; private set; }

		/// <summary>
		/// Only "text" is required. A title cannot have callbacks, initialization or predicates.
		/// </summary>
		public static TitleSettingsRowItem FromJson(JsonNode inputNode) {
			try {
				// Only parses localization functions, nothing else is possible
				List<FunctionDefinition> localizationFunctions = ParseFunctions(inputNode, "localize_functions");
				return new TitleSettingsRowItem(new RowTitleWidget.Params(inputNode.GetField("text").str), localizationFunctions);
			} catch (Exception e) {
				Logger.LogUi(LogLevel.ERROR, string.Format("Exception found whilst trying to parse settings row of type 'title'\nJSON of node::{0}\nException thrown::{1}", inputNode.ToString(), e.ToString()));
				return null;
			}
		}
	}

	/// <summary>
	/// Row with two buttons. Like the single-button row, its prefab can be overridden through
	/// params.prefab_name.
	/// </summary>
	public class TwoButtonSettingsRowItem : BaseSettingsRowItem {
		public TwoButtonSettingsRowItem(RowTwoButtonWidget.Params newParams,
									 List<FunctionDefinition> localizationFunctions,
									 List<FunctionDefinition> callbackFunctions,
									 List<FunctionDefinition> initializationFunctions, 
									 List<FunctionDefinition> predicateFunctions, 
									 string prefabName) {
			Params = newParams;
			LocalizationFunctions = localizationFunctions;
			CallbackFunctions = callbackFunctions;
			InitializationFunctions = initializationFunctions;
			PredicateFunctions = predicateFunctions;
			PrefabName = prefabName;
		}

		public RowTwoButtonWidget.Params Params { get; private set; }

		/// <summary>
		/// A missing "button1_text" or "button2_text" throws, and the row is then logged and
		/// returned as null.
		/// </summary>
		public static TwoButtonSettingsRowItem FromJson(JsonNode inputNode) {
			try {
				string title = inputNode.GetField("text").str;
				JsonNode paramsNode = inputNode.GetField("params");
				string button1Text = paramsNode.GetField("button1_text").str;
				string button2Text = paramsNode.GetField("button2_text").str;
				string prefabName = "RowTwoButtonWidget"; // Default
				if (paramsNode.HasField("prefab_name")) {
					prefabName = paramsNode.GetField("prefab_name").str;
				}

				// Parse all function definitions
				List<FunctionDefinition> localizationFunctions;
				List<FunctionDefinition> callbackFunctions;
				List<FunctionDefinition> initializationFunctions;
				List<FunctionDefinition> predicateFunctions;
				ParseAllFunctions(inputNode, out localizationFunctions, out callbackFunctions, out initializationFunctions, out predicateFunctions);

				// Record parsed function definitions to the top level parms.
				return new TwoButtonSettingsRowItem(new RowTwoButtonWidget.Params() { TextId = title, Button1TextId = button1Text, Button2TextId = button2Text }, localizationFunctions, callbackFunctions, initializationFunctions, predicateFunctions, prefabName);
			} catch (Exception e) {
				Logger.LogUi(LogLevel.ERROR, string.Format("Exception found whilst trying to parse settings row of type 'button'\nJSON of node::{0}\nException thrown::{1}",inputNode.ToString(), e.ToString()));
				return null;
			}
		}
	}


	/// <summary>
	/// Root object for a model that describes the Settings tab of the Escape Menu.
	/// </summary>
	public class SettingsModel {
		/// <summary>
		/// Construct the model.
		/// </summary>
		/// <param name="rootCategories">The array of RootCategory definitions to use.</param>
		/// <param name="categories">The array of Category definitions to use.</param>
		public SettingsModel(List<RootCategory> rootCategories, List<Category> categories) {
			// Root categories keep their JSON order, which is the order shown in-game.
			RootCategories = rootCategories;
			Categories = new Dictionary<string, Category>();
			for (int i = 0; i != categories.Count; ++i) {
				// Dictionary.Add throws on a duplicate CategoryID, so every category id in the
				// JSON must be unique.
				Categories.Add(categories[i].CategoryID, categories[i]);
			}
		}
		/// <summary>
		/// Array of RootCategories to use, in the order that they will be presented in-game.
		/// </summary>
		public List<RootCategory> RootCategories { get; private set; }

		/// <summary>
		/// Dictionary of "Category id":Category to use to present each of the sub-categories in each RootCategory.
		/// </summary>
		public Dictionary<string, Category> Categories { get; private set; }

		/// <summary>
		/// Deserializes an attempted JSON representation of the SettingsModel and creates an object from it.
		/// </summary>
		/// <param name="inputNode">The deserialized JSON node.</param>
		/// <returns>A SettingsModel if the deserialization was successful, null otherwise.</returns>
		public static SettingsModel FromJson(JsonNode inputNode) {
			// Unlike the row parsers, a failure here is logged and then rethrown, so a broken
			// model stops loading instead of returning null.
			try {
				// Parse root category definitions
				List<RootCategory> rootCategories = new List<RootCategory>();
				List<Category> categories = new List<Category>();

				foreach (JsonNode rootCategoryNode in inputNode.GetField("root_options").list) {
					List<BaseSettingsRowItem.FunctionDefinition> predicateFunctions = BaseSettingsRowItem.ParseFunctions(rootCategoryNode, "predicate_functions");
					List<BaseSettingsRowItem.FunctionDefinition> initializationFunctions = BaseSettingsRowItem.ParseFunctions(rootCategoryNode, "initialization_functions");
					// "circle_colour" is read as a hex colour string starting at offset 0, and
					// "icon_name", "category" and "text" must all exist.
					RootCategory root = new RootCategory(NGUITools.ParseColor(rootCategoryNode.GetField("circle_colour").str, 0),
						rootCategoryNode.GetField("icon_name").str,
						rootCategoryNode.GetField("category").str,
						rootCategoryNode.GetField("text").str,
						predicateFunctions,
						initializationFunctions);
					rootCategories.Add(root);
				}

				// Parse category definitions
				JsonNode categoriesNode = inputNode.GetField("categories");
				foreach (JsonNode categoryNode in categoriesNode.list) {
					// Category.FromJson may return null for a bad category, and that would reach
					// the dictionary build below.
					categories.Add(Category.FromJson(categoryNode));
				}

				SettingsModel model = new SettingsModel(rootCategories, categories);
				AddDebugOptions(ref model);

				return model;
			} catch (Exception e) {
				Logger.LogUi(LogLevel.ERROR, string.Format("Exception found parsing settings model.\nInput JSON::{0}\nException::{1}", inputNode.ToString(), e.ToString()));
				// Rethrowing with "throw e" resets the exception's stack trace to this line.
				throw e;
			}
		}

		private static void AddDebugOptions(ref SettingsModel model) {
		}

		/// <summary>
		/// Serializes this model back into JSON.
		/// </summary>
		/// <returns>The JsonNode representation of this settings model.</returns>
		public JsonNode ToJson() {
			return new JsonNode();
		}
	}
}
