/*
 * Message class strings that MessageBodyHelper.GetSpecialBody matches exactly and
 * case-sensitively: three meeting-response classes and one non-delivery report class.
 */
namespace Dradarel.Models
{
    internal static class SpecialMessageClasses
    {
        internal const string DeclineMeetingRequests = "IPM.Schedule.Meeting.Resp.Neg";
        internal const string AcceptMeetingRequests = "IPM.Schedule.Meeting.Resp.Pos";
        internal const string TentativelyAcceptMeetingRequests = "IPM.Schedule.Meeting.Resp.Tent";
        internal const string UndeliverableMessage = "REPORT.IPM.Note.NDR";
    }
}
