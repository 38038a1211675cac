/*
 * Turns the "notifications" JSON array into a NotificationContainer, one Notification per element
 * in array order, with the list capacity preset to the element count. Timestamps are parsed
 * through KotrContext.Instance.DateTimeFactory rather than the factory given to the constructor.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
	public class NotificationParser : BaseModelParser
	{
		public override string Key
		{
			get
			{
				return "notifications";
			}
		}

		public NotificationParser(IDateTimeFactory dtf) : base(dtf)
		{
		}

		public override GSModel Parse(JsonNode inputJson)
		{
			var notificationContainer = new NotificationContainer();
			int count = inputJson.list.Count;
			notificationContainer.Notes.Capacity = count;
			for (int i = 0; i < count; i++)
			{
				string type = inputJson[i]["id"].str;
				string text = inputJson[i]["message"].str;
				var date = KotrContext.Instance.DateTimeFactory.Parse(inputJson[i]["timestamp"].str);
				var dictionary = new Dictionary<string, string>();
				// Attribute values are read as strings, and Dictionary.Add throws if a key appears
				// twice.
				foreach (string str in inputJson[i]["attributes"].keys)
				{
					dictionary.Add(str, inputJson[i]["attributes"][str].str);
				}
				string uuid = inputJson[i]["uuid"].str;
				notificationContainer.Notes.Add(new Notification(type, text, dictionary, date, uuid));
			}
			return notificationContainer;
		}
	}
}
