/*
 * Holds one content entry read from JSON by Newtonsoft, plus two view-side values, button name and
 * logo, that raise PropertyChanged when set so bound views refresh.
 */
using System.ComponentModel;
using Newtonsoft.Json;
namespace CalvaLia
{
    [JsonObject]
    public class Content : INotifyPropertyChanged
    {
        private string buttonname;
        private string _logo;

        /// <summary>
        /// The JsonProperty attribute lets the serializer fill these private setters, so outside
        /// code can only read the JSON fields.
        /// </summary>
        [JsonProperty("fileName")]
        public string fileName { get; private set; }

        [JsonProperty("fileSize")]
        public string fileSize { get; private set; }

        [JsonProperty("subTitle")]
        public string subTitle { get; private set; }

        [JsonProperty("isPublished")]
        public bool isPublished { get; private set; }

        [JsonProperty("maker")]
        public string maker { get; private set; }

        [JsonProperty("id")]
        public string id { get; private set; }

        [JsonProperty("title")]
        public string title { get; private set; }

        [JsonProperty("version")]
        public string version { get; private set; }

        [JsonProperty("updatedAt")]
        public long updatedAt { get; private set; }

        public string buttonName
        {
            set
            {
                buttonname = value;

                // The name passed here must match the property name exactly, or bindings will not
                // refresh.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("buttonName"));

            }
            get
            {
                return buttonname;
            }
        }
        public string logo
        {
            set
            {
                _logo = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("logo"));

            }
            get
            {
                return _logo;
            }
        }

        public string titleAndSize
        {
            get
            {
                // For title "Map" and fileSize "12" this yields "Map 12MB"; a null part becomes
                // empty text, and no change notification is ever raised for this value.
                return $"{title} {fileSize}MB";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
