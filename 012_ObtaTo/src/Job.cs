using System;

namespace ObtaTo
{
    /// <summary>
    /// A row of RunJob's grid: an archived package folder and the status the job list gives it.
    /// </summary>
    public class Job
    {
        public string Jobid { get; set; }

        public string Filename { get; set; }

        public DateTime Executiontime { get; set; }

        public string Jobexecutionstatus { get; set; }
    }
}
