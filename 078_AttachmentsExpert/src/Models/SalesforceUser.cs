/*
 * Holds Salesforce user identity, session token data, and an organization's id and name as plain
 * string properties. The two FromSalesforce factories copy same-named members from a dynamically
 * typed result into a new instance, one property at a time. Each call returns a fresh object with
 * no shared state.
 */
using System.Web;
using Newtonsoft.Json;

namespace Attachments.Expert.Models
{
    public class SalesforceUser
    {
        public string user_id { get; set; }
        public string username { get; set; }
        public string organization_id { get; set; }
        public string display_name { get; set; }
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string user_type { get; set; }

        /// <summary>
        /// Member lookup and conversion to string are resolved at run time, so a result of the
        /// wrong shape shows up only when this method runs, not at compile time.
        /// </summary>
        public static SalesforceUser FromSalesforce(dynamic result)
        {
            SalesforceUser instance = new SalesforceUser();
            instance.user_id = result.user_id;
            instance.username = result.username;
            instance.organization_id = result.organization_id;
            instance.email = result.email;
            instance.first_name = result.first_name;
            instance.last_name = result.last_name;
            instance.user_type = result.user_type;

            return instance;
        }
    }

    public class SalesforceSession
    {
        public string id { get; set; }
        public string access_token { get; set; }
        public string instance_url { get; set; }
        public string issued_at { get; set; }
        public string signature { get; set; }

        public static SalesforceSession FromSalesforce(dynamic result)
        {
            SalesforceSession instance = new SalesforceSession();
            instance.id = result.id;
            instance.access_token = result.access_token;
            instance.instance_url = result.instance_url;
            // issued_at is kept as an unparsed string.
            instance.issued_at = result.issued_at;
            instance.signature = result.signature;

            return instance;
        }
    }

    /// <summary>
    /// Has no factory, so callers set Id and Name directly.
    /// </summary>
    public class Organization
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
