using UnityEngine;
using System;

/* INTEGRATION NOTES: If you are not going to change the user id using this class,
 * do not include it in your project.
 */
namespace Cymetec
{
    internal class MATUserIdUtil
    {
        /* You can choose to update the User Id with just one of the pieces of information below (User Id
         * or Device Token). Also, you are free to choose your formatting of device token... but we
         * recommend Base32ConvertTest with no padding. URLEncode, if necessary.
         * Please modify the methods in this class as necessary to conform to your implementation standard.
         */
        string _userId = string.Empty;
        string _deviceToken = string.Empty;

        public MATUserIdUtil()
        {
        }
        
        public bool UserIdIsSet
        {
            get { return !string.IsNullOrEmpty(_userId); }
        }

        public bool DeviceTokenIsSet
        {
            get { return !string.IsNullOrEmpty(_deviceToken); }
        }
        // Attribution - Advanced: Eligibility: User ID
        public string UserId
        {
            set
            {
                // Setting null or empty drops this part from the next commit. Each set commits
                // immediately, so setting both sends twice.
                _userId = value;
                CommitMATValue();
            }
        }
        // Attribution - Advanced: Eligibility: Device Token
        public string DeviceToken
        {
            set
            {
                _deviceToken = value;
                CommitMATValue();
            }
        }
     
        private void CommitMATValue()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            
            // Whichever values are non-empty are joined, user id first. When both are empty, an
            // empty string is still sent.
            if (!string.IsNullOrEmpty(_userId) && !string.IsNullOrEmpty(_deviceToken))
            {
                sb.Append("user_id=" + _userId);
                sb.Append("&");
                sb.Append("device_token=" + _deviceToken);
            }
            else if (!string.IsNullOrEmpty(_userId))
            {
                sb.Append("user_id=" + _userId);
            }
            else if (!string.IsNullOrEmpty(_deviceToken))
            {
                sb.Append("device_token=" + _deviceToken);
            }

            Debug.Log("Attribution - CommitMATValue (for UserId field):" + sb.ToString());
            // The whole joined string is escaped once, so "=" and "&" are sent encoded: user_id 42
            // with token ab becomes "user_id%3D42%26device_token%3Dab".
            MATSDK.MATBinding.SetUserId(Uri.EscapeDataString(sb.ToString()));
        }
    }
}
