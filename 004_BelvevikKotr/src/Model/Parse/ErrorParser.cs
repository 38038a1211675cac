/*
 * Converts the "errors" array into a single GSError, always typed SERVER. An empty array yields a
 * fixed unparseable error with code -1. Otherwise the first element supplies the code, the
 * category from "type" and the message.
 */
using System.Collections;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model.Parse
{
    public class ErrorParser : GSParser<GSError>
    {

        public string Key
        {
            get
            {
                return "errors";
            }
        }

        public GSError Parse(JsonNode json)
        {
             GSError error = new GSError();
            error.Type = GSError.ErrorType.SERVER;
            ArrayList list = json.list;
            if (list.Count == 0)
            {
                /* Server sent an error that we couldn't parse.  Send the client an error indicating so. */
                error.Code = -1;
                error.Message = "Invalid server reponse format, error not parseable.";
                error.Category = "unparseable_error";
                                return error;
            }

            // Only the first error is used; any later entries in the array are ignored.
            JsonNode err = (JsonNode)list[0];
            error.Code = err["code"].i;
            error.Category = err["type"].str;
            error.Message = err["msg"].str;

            // Data stays unset when the field is missing or null.
            if (err.HasFieldValue("data"))
            {
                error.Data = err["data"];
            }

            return error;
        }
    }
}
