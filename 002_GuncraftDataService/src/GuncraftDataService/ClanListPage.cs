/*
 * Carries one page of clan records returned by the service, together with the page's number and
 * size and two flags for whether neighbouring pages exist. Every value is stored and returned
 * unchanged, and none of the flags is derived from the others here.
 */
namespace GuncraftDataService
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.Serialization;

    [DataContract(Name = "ClanListPage", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService"), DebuggerStepThrough, GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    public class ClanListPage : IExtensibleDataObject
    {
        /// <summary>
        /// Marked NonSerialized because the serializer reaches it through ExtensionData rather than
        /// writing it as a member of its own.
        /// </summary>
        [NonSerialized]
        private ExtensionDataObject extensionDataField;
        [OptionalField]
        private ClanInfo[] clansField;
        [OptionalField]
        private bool next_pageField;
        [OptionalField]
        private int page_numberField;
        [OptionalField]
        private int page_sizeField;
        [OptionalField]
        private bool prev_pageField;

        /// <summary>
        /// The serializer stores incoming members it does not recognise here and writes them back
        /// out, so a page that is read and resent keeps fields this contract lacks.
        /// </summary>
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

        /// <summary>
        /// Null when the message carried no clans member, since nothing here allocates an array.
        /// </summary>
        [DataMember]
        public ClanInfo[] clans
        {
            get
            {
                return this.clansField;
            }
            set
            {
                this.clansField = value;
            }
        }

        /// <summary>
        /// Taken as sent and never checked against page_number, page_size or the length of clans.
        /// </summary>
        [DataMember]
        public bool next_page
        {
            get
            {
                return this.next_pageField;
            }
            set
            {
                this.next_pageField = value;
            }
        }

        [DataMember]
        public int page_number
        {
            get
            {
                return this.page_numberField;
            }
            set
            {
                this.page_numberField = value;
            }
        }

        [DataMember]
        public int page_size
        {
            get
            {
                return this.page_sizeField;
            }
            set
            {
                this.page_sizeField = value;
            }
        }

        [DataMember]
        public bool prev_page
        {
            get
            {
                return this.prev_pageField;
            }
            set
            {
                this.prev_pageField = value;
            }
        }
    }
}
