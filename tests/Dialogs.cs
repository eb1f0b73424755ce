using System.Collections.Generic;
using BRISATIX.ECAD.DAL;
using Xunit;

// The library keeps its state in statics (Utility.s_db, the catalog and its connections), as one
// application does, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BRISATIX.ECAD.DAL.Tests
{
    /// <summary>
    /// Answers the library's message boxes as the application's UI would, and keeps what they showed.
    /// </summary>
    internal static class Dialogs
    {
        public static readonly List<string> Shown = new List<string>();
        public static MsgDialogResult Reply = MsgDialogResult.OK;

        /// <summary>
        /// Answers from now on, with Reply, and forgets what was shown before.
        /// </summary>
        public static void Answer()
        {
            Shown.Clear();
            Reply = MsgDialogResult.OK;
            MsgBox.ShowMessage = (text, caption, buttons, icon) =>
            {
                lock (Shown)
                {
                    Shown.Add(text);
                }
                return Reply;
            };
        }
    }
}
