/*
 * A user as returned by the service: names, ids, sex, phone, email, birth date, referral promocode
 * and auth hash, plus the points summary and history rows. It derives from the same base as the
 * response content types.
 */
using Awesome.Iiko.SailPlayClients.Base;
using Awesome.Iiko.SailPlayClients.Enums;
using System;
using System.Collections.ObjectModel;

namespace Awesome.Iiko.SailPlayClients.Models
{
    public class UserData : BaseSailPlayResponceContent
    {
        [Newtonsoft.Json.JsonProperty("last_name")]
        public string LastName { get; set; }

        [Newtonsoft.Json.JsonProperty("first_name")]
        public string FirstName { get; set; }

        [Newtonsoft.Json.JsonProperty("middle_name")]
        public string MiddleName { get; set; }

        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("origin_user_id")]
        public string OriginUserId { get; set; }

        [Newtonsoft.Json.JsonProperty("sex")]
        public Gender Sex { get; set; }

        [Newtonsoft.Json.JsonProperty("phone")]
        public string Phone { get; set; }

        [Newtonsoft.Json.JsonProperty("referral_promocode")]
        public string ReferralPromocode { get; set; }

        /// <summary>
        /// Nullable, so a missing or null birth date stays null instead of DateTime.MinValue.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("birth_date")]
        public DateTime? BirthDate { get; set; }

        [Newtonsoft.Json.JsonProperty("email")]
        public string Email { get; set; }

        [Newtonsoft.Json.JsonProperty("auth_hash")]
        public string AuthHash { get; set; }

        [Newtonsoft.Json.JsonProperty("points")]
        public UserPoints Points { get; set; }

        /// <summary>
        /// History is null when the response has no history key, not an empty collection.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("history")]
        public ReadOnlyCollection<HistoryRow> History { get; set; }
    }
}
