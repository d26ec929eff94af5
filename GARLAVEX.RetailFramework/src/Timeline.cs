using System;
using GARLAVEX.RetailFramework.Logging;

namespace GARLAVEX.RetailFramework
{
    public static class Timeline
    {
        private const string EarlyDate = "7/15/2000";
        private const int MaxProximitySecs = 60;
        private const int ExportAdjustmentMins = 5;
        public const int WithinTenSecondWindow = 5;

        public static readonly DateTime NullDate = new DateTime(1900, 1, 1);

        public static DateTime GetEarlyDate()
        {
            return ConvertDate(EarlyDate);
        }

        public static DateTime ConvertDate(String date)
        {
            var converted = MiscUtils.ConvertType(date, typeof(DateTime));
            var result = NullDate;

            if (converted != null)
            {
                result = (DateTime)converted;
            }

            return result;
        }
        
        public static DateTime AdjustToCentralTime(DateTime remoteTime, TimeSpan timeDifference)
        {
            if (remoteTime == NullDate)
            {
                return NullDate;
            }

            var dateAdjusted = remoteTime.Add(timeDifference);

            return dateAdjusted;
        }

        public static DateTime AdjustToLocalTime(DateTime centralTime, TimeSpan timeDifference)
        {
            if (centralTime == NullDate)
            {
                return NullDate;
            }

            return centralTime.Subtract(timeDifference);
        }

        /// <summary>
        /// Move the central time back by the duration of the call
        /// </summary>
        public static DateTime AdjustForCallDuration(DateTime centralTime, TimeSpan callDuration)
        {
            return centralTime - callDuration;
        }

        public static void ValidateTimeDifference(DateTime centralTimeReturned, int processTimeReturned, TimeSpan oldTimeDifference)
        {
            var newTimeDifference = CalculateTimeDifference(centralTimeReturned, processTimeReturned);

            if (!TimeProximityCheck(oldTimeDifference, newTimeDifference))
            {
                var errMessage = string.Format("Time Proximity Failure as {0} and {1} too far apart... Retry sync later!",
                            oldTimeDifference, newTimeDifference);

                Logger.LogError(LogCategory.ServiceBroker, "Timeline.ValidateTimeDifference", errMessage);

                throw new Exception(errMessage);
            }
        }

        private static bool TimeProximityCheck(TimeSpan oldTimeDifference, TimeSpan newTimeDifference)
        {
            TimeSpan halfDifference;

            if (TimeSpan.Compare(oldTimeDifference, newTimeDifference) >= 0)
            {
                halfDifference = oldTimeDifference - newTimeDifference;
            }
            else
            {   
                halfDifference = newTimeDifference - oldTimeDifference;
            }

            var maxAllowedDifference = new TimeSpan(0, 0, MaxProximitySecs);

            return halfDifference < maxAllowedDifference;
        }

        public static TimeSpan CalculateTimeDifference(DateTime centralTimeReturned, int processTimeReturned)
        {
            var address = DateTime.Now;

            var returnDuration = new TimeSpan(0, 0, 0, 0, processTimeReturned);

            var timeDifference = TimeSpan.Zero;

            if (centralTimeReturned != NullDate)
            {
                //First calculate the time the central time-stamp represents now:
                var expectedTime = centralTimeReturned.Add(returnDuration);

                //Next subtract off what we know now to be the current time:
                //int 	Positive value means the current time is greater than the expected time, so we want to reduce the returned offset.
                //		Negative value means the current time is less, so we want to increase the returned offset.	
                timeDifference = expectedTime.Subtract(address); 
            }
            return timeDifference; 
        }

        /// <summary>
        /// Verify if two dates are within the specified number of seconds
        /// </summary>
        /// <param name="time1"></param>
        /// <param name="time2"></param>
        /// <param name="withinSecs"></param>
        /// <returns></returns>
        public static Boolean CloseTimes(DateTime time1, DateTime time2, Int32 withinSecs)
        {
            if (time1 == NullDate && time2 == NullDate)
            {
                return true;
            }
            if (time1 == NullDate || time2 == NullDate)
            {
                return false;
            }
            TimeSpan diff;
            if (time1 >= time2)
            {
                diff = time1.Subtract(time2); // time1-time2;
            }
            else
            {
                diff = time2.Subtract(time1); // time2-time1;
            }

            var max = new TimeSpan(0, 0, withinSecs);

            return diff < max;
        }

    }
}
