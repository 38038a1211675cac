/*
 * Abstract base for parsers that build a GSModel from a JsonNode. Each subclass supplies its Key
 * and its Parse logic, and can read the date-time factory it was given at construction.
 */
#region

using Belvevik.Server.System;
using UnityEngine;

#endregion

namespace Belvevik.Server.Api
{
    public abstract class BaseModelParser : GSParser<GSModel>
    {
        #region Constructors/Initialization/Cleanup

        internal BaseModelParser(IDateTimeFactory dateTimeFactory)
        {
            DateTimeFactory = dateTimeFactory;
        }

        #endregion

        #region Public Methods and Operators

        public abstract string Key { get; }

        #endregion

        #region Parser Members and Methods

        protected IDateTimeFactory DateTimeFactory { get; private set; }

        public abstract GSModel Parse(JsonNode inputJson);

        #endregion
    }
}
