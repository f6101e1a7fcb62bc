/*
 * Account details read from sync JSON; no member is required, so missing fields come back as null
 * strings, a user_id of 0 and is_premium false.
 */
using System.Runtime.Serialization;

namespace Snippets.Sync.DataContracts
{
    [DataContract]
    public class UserInfoContract
    {
        [DataMember(Name = "user_id")]
        public int UserId { get; set; }

        [DataMember(Name = "username")]
        public string UserName { get; set; }

        [DataMember(Name = "first_name")]
        public string FirstName { get; set; }

        [DataMember(Name = "last_name")]
        public string LastName { get; set; }

        [DataMember(Name = "is_premium")]
        public bool IsPremium { get; set; }

        [DataMember(Name = "email")]
        public string Email { get; set; }

        [DataMember(Name = "avatar_url")]
        public string AvatarUrl { get; set; }
    }
}
