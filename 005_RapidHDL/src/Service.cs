/*
 * Completion-callback delegates for asynchronous GetFile, PutFile and SynthXilinx calls; PutFile's
 * handler takes the plain AsyncCompletedEventArgs, so it carries no result.
 */
using RapidHDL.Fabric;
#pragma warning disable 1591

namespace RapidHDL {
    
    public delegate void GetFileCompletedEventHandler(object sender, GetFileCompletedEventArgs args);

    public delegate void PutFileCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs args);

    public delegate void SynthXilinxCompletedEventHandler(object sender, SynthXilinxCompletedEventArgs args);
}

#pragma warning restore 1591
