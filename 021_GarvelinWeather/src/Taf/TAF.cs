namespace Garvelin.Weather.Taf {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class TAF {
        
        private string raw_textField;
        
        private string station_idField;
        
        private string issue_timeField;
        
        private string bulletin_timeField;
        
        private string valid_time_fromField;
        
        private string valid_time_toField;
        
        private string remarksField;
        
        private float latitudeField;
        
        private bool latitudeFieldSpecified;
        
        private float longitudeField;
        
        private bool longitudeFieldSpecified;
        
        private float elevation_mField;
        
        private bool elevation_mFieldSpecified;
        
        private forecast[] forecastField;
        
        public string raw_text {
            get {
                return this.raw_textField;
            }
            set {
                this.raw_textField = value;
            }
        }
        
        public string station_id {
            get {
                return this.station_idField;
            }
            set {
                this.station_idField = value;
            }
        }
        
        public string issue_time {
            get {
                return this.issue_timeField;
            }
            set {
                this.issue_timeField = value;
            }
        }
        
        public string bulletin_time {
            get {
                return this.bulletin_timeField;
            }
            set {
                this.bulletin_timeField = value;
            }
        }
        
        public string valid_time_from {
            get {
                return this.valid_time_fromField;
            }
            set {
                this.valid_time_fromField = value;
            }
        }
        
        public string valid_time_to {
            get {
                return this.valid_time_toField;
            }
            set {
                this.valid_time_toField = value;
            }
        }
        
        public string remarks {
            get {
                return this.remarksField;
            }
            set {
                this.remarksField = value;
            }
        }
        
        public float latitude {
            get {
                return this.latitudeField;
            }
            set {
                this.latitudeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool latitudeSpecified {
            get {
                return this.latitudeFieldSpecified;
            }
            set {
                this.latitudeFieldSpecified = value;
            }
        }
        
        public float longitude {
            get {
                return this.longitudeField;
            }
            set {
                this.longitudeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool longitudeSpecified {
            get {
                return this.longitudeFieldSpecified;
            }
            set {
                this.longitudeFieldSpecified = value;
            }
        }
        
        public float elevation_m {
            get {
                return this.elevation_mField;
            }
            set {
                this.elevation_mField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool elevation_mSpecified {
            get {
                return this.elevation_mFieldSpecified;
            }
            set {
                this.elevation_mFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("forecast")]
        public forecast[] forecast {
            get {
                return this.forecastField;
            }
            set {
                this.forecastField = value;
            }
        }
    }
}
