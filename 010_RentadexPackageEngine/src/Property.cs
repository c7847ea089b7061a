/*
 * Holds one named, typed string value with ten optional string parameters, all serialized as XML
 * attributes by XmlSerializer. When the name is "ExecutionType", constructing the object or
 * assigning Value fills any empty Parameter1 through Parameter8 with fixed switch-style text and
 * with the current local date and time as start and end stamps. Parameters that already hold text
 * are kept, so values loaded or passed in take precedence over the defaults.
 */
using System;
using System.Xml.Serialization;

namespace Rentadex.PackageEngine
{
    public class Property
    {
        private string _name;

        private string _type;

        private string _value;

        private string _parameter1;

        private string _parameter2;

        private string _parameter3;

        private string _parameter4;

        private string _parameter5;

        private string _parameter6;

        private string _parameter7;

        private string _parameter8;

        private string _parameter9;

        private string _parameter10;

        [XmlAttribute("Name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        [XmlAttribute("Type")]
        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        /// <summary>
        /// The default check reads the name already stored, so Name must be "ExecutionType" before
        /// Value is assigned for defaults to be filled; setting Name afterwards fills nothing.
        /// </summary>
        [XmlAttribute("Value")]
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                if (_name == "ExecutionType")
                {
                    InitializeScheduleProperties();
                }
            }
        }

        [XmlAttribute("Parameter1")]
        public string Parameter1
        {
            get
            {
                return _parameter1;
            }
            set
            {
                _parameter1 = value;
            }
        }

        [XmlAttribute("Parameter2")]
        public string Parameter2
        {
            get
            {
                return _parameter2;
            }
            set
            {
                _parameter2 = value;
            }
        }

        [XmlAttribute("Parameter3")]
        public string Parameter3
        {
            get
            {
                return _parameter3;
            }
            set
            {
                _parameter3 = value;
            }
        }

        [XmlAttribute("Parameter4")]
        public string Parameter4
        {
            get
            {
                return _parameter4;
            }
            set
            {
                _parameter4 = value;
            }
        }

        [XmlAttribute("Parameter5")]
        public string Parameter5
        {
            get
            {
                return _parameter5;
            }
            set
            {
                _parameter5 = value;
            }
        }

        [XmlAttribute("Parameter6")]
        public string Parameter6
        {
            get
            {
                return _parameter6;
            }
            set
            {
                _parameter6 = value;
            }
        }

        [XmlAttribute("Parameter7")]
        public string Parameter7
        {
            get
            {
                return _parameter7;
            }
            set
            {
                _parameter7 = value;
            }
        }

        [XmlAttribute("Parameter8")]
        public string Parameter8
        {
            get
            {
                return _parameter8;
            }
            set
            {
                _parameter8 = value;
            }
        }

        [XmlAttribute("Parameter9")]
        public string Parameter9
        {
            get
            {
                return _parameter9;
            }
            set
            {
                _parameter9 = value;
            }
        }

        [XmlAttribute("Parameter10")]
        public string Parameter10
        {
            get
            {
                return _parameter10;
            }
            set
            {
                _parameter10 = value;
            }
        }

        /// <summary>
        /// Needed by XmlSerializer, which creates the object this way and then assigns each
        /// attribute through the property setters.
        /// </summary>
        public Property()
        {
        }

        public Property(string name, string type, string value)
        {
            _name = name;
            _type = type;
            _value = value;
            if (_name == "ExecutionType")
            {
                InitializeScheduleProperties();
            }
        }

        /// <summary>
        /// All parameters are stored before the default check, so every non-empty argument survives
        /// and only null or empty ones receive defaults.
        /// </summary>
        public Property(string name, string type, string value, string parameter1, string parameter2, string parameter3, string parameter4, string parameter5, string parameter6, string parameter7, string parameter8, string parameter9, string parameter10)
        {
            _name = name;
            _type = type;
            _value = value;
            _parameter1 = parameter1;
            _parameter2 = parameter2;
            _parameter3 = parameter3;
            _parameter4 = parameter4;
            _parameter5 = parameter5;
            _parameter6 = parameter6;
            _parameter7 = parameter7;
            _parameter8 = parameter8;
            _parameter9 = parameter9;
            _parameter10 = parameter10;
            if (_name == "ExecutionType")
            {
                InitializeScheduleProperties();
            }
        }

        /// <summary>
        /// Each of Parameter1 to Parameter8 is replaced only when null or empty, and Parameter9 and
        /// Parameter10 are never touched, so calling this again changes nothing already set.
        /// </summary>
        private void InitializeScheduleProperties()
        {
            if (string.IsNullOrEmpty(_parameter1))
            {
                _parameter1 = "/SC DAILY";
            }
            if (string.IsNullOrEmpty(_parameter2))
            {
                _parameter2 = "/MO 1";
            }
            if (string.IsNullOrEmpty(_parameter3))
            {
                DateTime now = DateTime.Now;
                TimeSpan timeOfDay = now.TimeOfDay;
                // Hours, minutes and seconds are written without zero padding, so 9:05:07 becomes
                // "9:5:7"; the month comes before the day, also unpadded, and " # " separates the
                // date part from the time part.
                string text = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}:{1}:{2}", timeOfDay.Hours, timeOfDay.Minutes, timeOfDay.Seconds);
                _parameter3 = "/SD " + now.Month + "/" + now.Day + "/" + now.Year + " # /ST " + text;
            }
            if (string.IsNullOrEmpty(_parameter4))
            {
                // Reads the clock a second time, so the end stamp equals the start stamp unless a
                // second boundary passes between the two reads.
                DateTime endNow = DateTime.Now;
                TimeSpan endTimeOfDay = endNow.TimeOfDay;
                string endTimeText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}:{1}:{2}", endTimeOfDay.Hours, endTimeOfDay.Minutes, endTimeOfDay.Seconds);
                _parameter4 = "/ED " + endNow.Month + "/" + endNow.Day + "/" + endNow.Year + " # /ET " + endTimeText;
            }
            if (string.IsNullOrEmpty(_parameter5))
            {
                _parameter5 = "/RI 0";
            }
            if (string.IsNullOrEmpty(_parameter6))
            {
                _parameter6 = "/RIT Minutes";
            }
            if (string.IsNullOrEmpty(_parameter7))
            {
                _parameter7 = "/DUH 0";
            }
            if (string.IsNullOrEmpty(_parameter8))
            {
                _parameter8 = "/DUM 0";
            }
        }
    }
}
