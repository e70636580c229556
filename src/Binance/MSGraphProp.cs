/*
 * Receives a JSON user-profile record through Json.NET. Each attribute names the key whose value
 * lands in the property beside it, and every setter only stores into its private field, with no
 * checks or conversions. Keys absent from the input leave their properties null, and Json.NET's
 * default settings skip keys with no matching property. Nothing here depends on the order in which
 * properties are set or read.
 */
using Newtonsoft.Json;

namespace TradeTable.Binance
{
    public class MSGraphProp
    {
        private string _dataContext;
        private string[] _businessPhones;
        private string _displayName;
        private string _givenName;
        private string _jobTitle;
        private string _mail;
        private string _mobilePhone;
        private string _officeLocation;
        private string _preferredLanguage;
        private string _surname;
        private string _upn;
        private string _id;

        /// <summary>
        /// The key starts with "@" and contains a dot, so it cannot be spelled as a C# member name;
        /// only this attribute ties the key to DataContext.
        /// </summary>
        [JsonProperty("@odata.context")]
        public string DataContext
        {
            get { return _dataContext; }
            set
            {
                _dataContext = value;
            }
        }
        /// <summary>
        /// A JSON array becomes a string array here. An empty array gives a zero-length array,
        /// while a missing key or a JSON null leaves this null, so callers must handle both cases.
        /// </summary>
        [JsonProperty("businessPhones")]
        public string[] BusinessPhones
        {
            get { return _businessPhones; }
            set
            {
                _businessPhones = value;
            }        
        }
        [JsonProperty("displayName")]
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
            }        
        }
        [JsonProperty("givenName")]
        public string GivenName
        {
            get { return _givenName; }
            set
            {
                _givenName = value;
            }
        }
        [JsonProperty("jobTitle")]
        public string JobTitle
        {
            get { return _jobTitle; }
            set
            {
                _jobTitle = value;
            }
        }
        [JsonProperty("mail")]
        public string Mail
        {
            get { return _mail; }
            set
            {
                _mail = value;
            }
        }
        [JsonProperty("mobilePhone")]
        public string MobilePhone
        {
            get { return _mobilePhone; }
            set
            {
                _mobilePhone = value;
            }
        }
        [JsonProperty("officeLocation")]
        public string OfficeLocation
        {
            get { return _officeLocation; }
            set
            {
                _officeLocation = value;
            }
        }
        [JsonProperty("preferredLanguage")]
        public string PreferredLanguage
        {
            get { return _preferredLanguage; }
            set
            {
                _preferredLanguage = value;
            }
        }
        [JsonProperty("surname")]
        public string Surname
        {
            get { return _surname; }
            set
            {
                _surname = value;
            }
        }
        /// <summary>
        /// The property name differs from the key, so renaming Upn changes nothing in the JSON, but
        /// editing the attribute string breaks the mapping.
        /// </summary>
        [JsonProperty("userPrincipalName")]
        public string Upn
        {
            get { return _upn; }
            set
            {
                _upn = value;
            }
        }
        [JsonProperty("id")]
        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
            }
        }


    }
}
