namespace Updator.Class
{
    /// <summary>
    /// How much of one update file has come down so far, so each progress report adds only the
    /// new bytes to the progress bar.
    /// </summary>
    public class FirstDown
    {
        public string FileName { get; set; }
        public double FileSize_Down { get; set; }
    }
}
