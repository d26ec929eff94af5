/*
 * Holds a tender: its name, code, TenderType, display order and process-locally flag. The DTO
 * attribute links it to TenderDTO under the names TenderCode and TenderCodes. Apart from ToString,
 * the members only store values, and DisplayOrder has no range check.
 */
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
    /// <summary>
    /// Summary description for Tender.
    /// </summary>
    [DTO(typeof(TenderDTO), "TenderCode", "TenderCodes")]
    public class Tender : Entity
    {
        private BusinessString name = null;
        private BusinessString code = null;
        private TenderType type;
        /// <summary>
        /// Starts at 0; the setter accepts any integer, including negatives.
        /// </summary>
        private int displayOrder = 0;
        private bool processLocally = false;

        public Tender ()
        {
        }

        /// <summary>
        /// A null or empty name, as on a new instance where name starts null, gives
        /// "&lt;Unknown&gt;" instead of calling ToString on a null reference.
        /// </summary>
        public override string ToString()
        {
            if(BusinessString.IsNullOrEmpty(this.name))
            {
                return "<Unknown>";
            }
            return this.name.ToString();
        }

        public int DisplayOrder
        {
            get
            {
                return this.displayOrder;
            }
            set
            {
                this.displayOrder = value;
            }
        }

        public BusinessString Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        public BusinessString Code
        {
            get
            {
                return this.code;
            }
            set
            {
                this.code = value;
            }
        }
        public TenderType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }
        public bool ProcessLocally
        {
            get
            {
                return this.processLocally;
            }
            set
            {
                this.processLocally = value;
            }
        }
    }
}
