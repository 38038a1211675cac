using System.Collections;
using System;
using Belvevik.Server.Core.Utils;
using System.Collections.Generic;

namespace Belvevik.Server.Api {
	/// <summary>
	/// Manages the collection of response parsers for the various resource types. Stores and selects the 
	/// correct parser for the passed in response Json and Resource type. 
	/// </summary>
	public class GSParserRegistry {
		internal static readonly string ROOT_PARSER_KEY = "__root";

		private GSParser<GSModel> _rootParser;
		private GSParser<GSError> _errorParser;
		private Dictionary<string, GSParser<GSModel>> _parsers;

		internal GSParserRegistry()
		{
			_parsers = new Dictionary<string, GSParser<GSModel>> ();
		}

		/// <summary>
		/// A root level parser will always be ran, regardless of the model types found in the root Json object.
		/// </summary>
		public void SetRootParser (GSParser<GSModel> parser)
		{
			_rootParser = parser;
		}
			
		public void SetErrorParser (GSParser<GSError> parser)
		{
			_errorParser = parser;
		}

		public void RegisterParser (GSParser<GSModel> parser)
		{
			LogUtils.LogDebug ("Parser Manager: New parser registered. Parser={0}, Key={1}", 
				parser.ToString(), parser.Key);
			// A second parser with the same key replaces the first, so there is at most one parser
			// per top-level Json key.
			_parsers [parser.Key] = parser;
		}

		/// <summary>
		/// Runs through the passed in collection of parsers and runs the appropriate one for the returned response Json.
		/// Will only run a single <code>ResourceParser</code> as well as a single <code>ErrorParser</code> per request.
		/// </summary>
		public ParserResult RunParsers (JsonNode rootJson)
		{
			if (rootJson == null)
			{
				throw new ArgumentNullException ("rootJson");
			}

			ParserResult result = new ParserResult ();

			// The error is parsed before any model and does not stop model parsing, so one result
			// can carry both an error and models.
			if (_errorParser != null)
			{
				if (rootJson.HasField(_errorParser.Key))
				{
					result.Error = _errorParser.Parse (rootJson[_errorParser.Key]);
					LogUtils.LogDebug ("Parser Manager: Error found in Json, error code is {0}", result.Error.Code);
				}
			}
			else
			{
				LogUtils.LogWarning ("No error parser set, request reponse may have errors.");
			}

			if (_rootParser != null)
			{
				// Root output is stored under ROOT_PARSER_KEY before the key loop, so a registered
				// parser for a top-level key with that same name would overwrite it.
				result.Entries [ROOT_PARSER_KEY] = _rootParser.Parse (rootJson);
			}
		
			ArrayList keys = rootJson.keys;
			LogUtils.LogDebug ("Parser Manager: Trying to parse {0} keys", keys.Count);
		
			// Only top-level keys are checked; keys without a registered parser are skipped.
			foreach (string key in keys) 
			{
				LogUtils.LogDebug ("Parser Manager: Checking for parser, Key={0}", key);
				if (_parsers.ContainsKey(key))
				{
					LogUtils.LogDebug ("Parser Manager: Running Parser, Key={0}", key);
					GSModel model = _parsers [key].Parse (rootJson [key]);
					// Null models are dropped so Entries never holds a null from a key parser;
					// StoreAndNotifyModel calls GetType on every entry.
					if (model == null)
					{
						LogUtils.LogWarning ("Parser for key {0} returned a null model object.", key);
					}
					else
					{
						result.Entries [key] = model;
					}
				}
				else
				{
					LogUtils.LogDebug ("Parser Manager: No parser found, Key={0}", key);
				}
			}
					
			return result;
		}
	}
}
