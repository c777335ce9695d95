namespace CymeVel.MMS.Enums
{
    // Used to tell us what the event is for, helps to convert our MMSEvent to an object
    public enum MMSEventType
    {
        StateChanged,
        ReportState,
        Source,
        SourceName,
        SourceIcon,
    }
}
