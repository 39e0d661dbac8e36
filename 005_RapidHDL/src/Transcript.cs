using System.Text;

namespace RapidHDL
{
    public class Transcript
    {
        //  this class is a holding area for transcript messages
        //  it is used for two reasons.
        //  1.  custom components use the transcript
        //      to provide messages about errors or test completion
        //      the component class puts the messages here so
        //      the GUI and form can display them in the text window
        //  2.  console mode save the transcript lines so it can 
        //      display them at the end.
        private StringBuilder oStringBuilder = new StringBuilder();
        private bool bChanged;

        public bool Changed
        {
            get { return bChanged; }
        }

        public void AddTranscript(string psLog)
        {
            oStringBuilder.Append(psLog);
            oStringBuilder.Append("\n");
            bChanged = true;
        }

        public string GetTranscript()
        {
            // Reading clears the Changed flag but keeps the text, so later reads return all
            // messages again until ResetTranscript.
            bChanged = false;
            return oStringBuilder.ToString();
        }

        public void ResetTranscript()
        {
            // Changed is left as it was, so a pending flag survives a reset.
            oStringBuilder = new StringBuilder();
        }
    }
}
