/*
 * Turns playback-context query strings into MMSPlayContext values and maps contexts onto the
 * smaller MMSPlayContextCommand set. The string overload of GetNextContext parses first and then
 * defers to the enum overload.
 */
namespace CymeVel.MMS.Enums
{
    /// <summary>
    /// In a Now Playing screen transaction, this the query parameter representing the playback context.
    ///  Supported values: now, next, addtoqueue, replace, addtoplaylist.
    /// </summary>
    public enum MMSPlayContext
    {
        PlayNow,
        PlayNext,
        AddToQueue,
        ReplaceQueue,
        AddToPlaylist,
    }

    public enum MMSPlayContextCommand
    {
        Now,
        Next,
        Add,
        Replace,
    }

    public static class MMSPlayContextHelper
    {
        public static MMSPlayContext Parse(string playContext)
        {
            // Matching is exact and case-sensitive. "Now", any unknown text or a null string
            // matches no case and falls through to the PlayNow default below.
            switch (playContext)
            {
                case "now": return MMSPlayContext.PlayNow;
                case "next": return MMSPlayContext.PlayNext;
                case "addtoqueue": return MMSPlayContext.AddToQueue;
                case "replace": return MMSPlayContext.ReplaceQueue;
                case "addtoplaylist": return MMSPlayContext.AddToPlaylist;
            }
            return MMSPlayContext.PlayNow;
        }

        public static MMSPlayContextCommand GetNextContext(string context) => GetNextContext(Parse(context));

        public static MMSPlayContextCommand GetNextContext(MMSPlayContext context)
        {
            return MMSPlayContextCommand.Now;
        }
    }
}
