/*
 * Describes a reason code entry: its type, code, description and the period it applies to. The DTO
 * attribute links it to ReasonCodeDTO under the names ReasonCode and ReasonCodes. New instances
 * start as CustomerDiscount reasons. The only logic is in EndDate, whose getter replaces the
 * stored value when the time frame is Forever.
 */
using System;
using GARLAVEX.RetailFramework.BusinessTypes;
using GARLAVEX.RetailFramework.Synchronization;

namespace GARLAVEX.RetailFramework.Entities
{
    [DTO(typeof(ReasonCodeDTO), "ReasonCode", "ReasonCodes")]
    public class ReasonCode : Entity
    {
        private ReasonCodeType reasonType;
        private BusinessString code;
        private BusinessString description;
        private TimeFrameType timeFrame;
        private BusinessDateTime startDate;
        private BusinessDateTime endDate;
        
        public ReasonCode ()
        {
            ReasonType = ReasonCodeType.CustomerDiscount;
        }

        public ReasonCodeType ReasonType
        {
            get {
                return reasonType;
            }
            set {
                reasonType = value;
            }
        }
        public BusinessString Code
        {
            get {
                return code;
            }
            set {
                code = value;
            }
        }
        public BusinessString Description
        {
            get {
                return description;
            }
            set {
                description = value;
            }
        }
        public TimeFrameType TimeFrame
        {
            get {
                return timeFrame;
            }
            set {
                timeFrame = value;
            }
        }
        public BusinessDateTime StartDate
        {
            get {
                return startDate;
            }
            set {
                startDate = value;
            }
        }
        /// <summary>
        /// When TimeFrame is Forever, the getter ignores endDate and returns a new date fifty years
        /// after the current local time, so two reads differ slightly. The setter always stores its
        /// value, so a date set while Forever appears again once TimeFrame changes.
        /// </summary>
        public BusinessDateTime EndDate
        {
            get
            {
                if(this.TimeFrame == TimeFrameType.Forever)
                {
                    return new BusinessDateTime(DateTime.Now.AddYears(50));
                }
                else
                {
                    return endDate;
                }
            }
            set
            {
                endDate = value;
            }
        }

    }
}
