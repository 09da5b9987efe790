namespace GuncraftDataService
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.Serialization;

    [DataContract(Name="ClanInfo", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService"), DebuggerStepThrough, GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    public class ClanInfo : IExtensibleDataObject
    {
        [NonSerialized]
        private ExtensionDataObject extensionDataField;
        [OptionalField]
        private string clan_nameField;
        [OptionalField]
        private ClanPrivacy clan_privacyField;
        [OptionalField]
        private string clan_tagField;
        [OptionalField]
        private long member_countField;
        [OptionalField]
        private string presidentField;

        public ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [DataMember]
        public string clan_name
        {
            get
            {
                return this.clan_nameField;
            }
            set
            {
                this.clan_nameField = value;
            }
        }

        [DataMember]
        public ClanPrivacy clan_privacy
        {
            get
            {
                return this.clan_privacyField;
            }
            set
            {
                this.clan_privacyField = value;
            }
        }

        [DataMember]
        public string clan_tag
        {
            get
            {
                return this.clan_tagField;
            }
            set
            {
                this.clan_tagField = value;
            }
        }

        [DataMember]
        public long member_count
        {
            get
            {
                return this.member_countField;
            }
            set
            {
                this.member_countField = value;
            }
        }

        [DataMember]
        public string president
        {
            get
            {
                return this.presidentField;
            }
            set
            {
                this.presidentField = value;
            }
        }

        [GeneratedCode("System.Runtime.Serialization", "4.0.0.0"), DataContract(Name="ClanInfo.ClanPrivacy", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
        public enum ClanPrivacy
        {
            [EnumMember]
            Public,
            [EnumMember]
            InviteOnly,
            [EnumMember]
            ApplicationsAccepted,
            [EnumMember]
            Private
        }
    }
}
