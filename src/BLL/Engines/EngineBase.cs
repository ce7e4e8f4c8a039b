/*
 * Gives the build engines shared progress reporting. Each Log call turns a message into a
 * BuildProgress that carries the text, the elapsed milliseconds, a step number and an error flag,
 * sends it to the IProgress callback and writes the status to Utils.Log. The step counter starts
 * at startStep and goes up by one with each report until it reaches endStep, so each derived
 * engine gets a band of steps from its constructor. Init must supply the IProgress before any Log
 * call; the parameterized constructor does this and the parameterless one does not.
 */
using System;

namespace BLL.Engines
{
    public class EngineBase
    {
        #region Fields

        /// <summary>
        /// Receives every report; it stays null until Init runs.
        /// </summary>
        private IProgress<BuildProgress> m_iProgress;
        /// <summary>
        /// Advanced by each report; it keeps counting past m_endStep while the reported step stays
        /// capped there.
        /// </summary>
        private int m_startStep;
        private int m_endStep;

        #endregion

        #region Constructors

        /// <summary>
        /// 
        /// </summary>
        public EngineBase() { }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="iProgress"></param>
        /// <param name="startStep"></param>
        /// <param name="endStep"></param>
        public EngineBase(IProgress<BuildProgress> iProgress, int startStep, int endStep)
        {
            Init(iProgress, startStep, endStep);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="iProgress"></param>
        /// <param name="startStep"></param>
        /// <param name="endStep"></param>
        public void Init(IProgress<BuildProgress> iProgress, int startStep, int endStep)
        {
            m_iProgress = iProgress;

            m_startStep = startStep;
            m_endStep = endStep;
        }

        #endregion

        #region Functions

        /// <summary>
        /// 
        /// </summary>
        /// <param name="message"></param>
        /// <param name="error"></param>
        protected void Log(string message, bool error = false)
        {
            // The start time is taken as now, so the elapsed time reported for a plain message is
            // close to zero.
            Log(DateTime.Now, message, error);
        }

        /// <summary>
        /// Log Runtime exception
        /// </summary>
        /// <param name="ex"></param>
        protected void Log(Exception ex)
        {
            // The full exception goes to Utils.Log, and only its message reaches the progress
            // callback, flagged as an error.
            Utils.Log(ex);
            Log(DateTime.Now, ex.Message ?? "Exception", true);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="message"></param>
        /// <param name="error"></param>
        protected void Log(DateTime startTime, string message, bool error = false, bool lastStep = false)
        {
            // EndTime is stamped at the moment of logging, next to the start time the caller
            // passed in.
            BuildStep buildStep = new BuildStep()
            {
                StartTime = startTime,
                EndTime = DateTime.Now,
                Message = message
            };

            // Step compares the counter before incrementing it, then reads the new value: with
            // start 3 and end 5, successive reports give steps 4, 5, 5, 5 while m_startStep climbs
            // to 4, 5, 6, 7.
            BuildProgress progress = new BuildProgress()
            {
                Status = message + "..." + Environment.NewLine + _T("Elapsed MilliSeconds") + ":" + buildStep.Duration.ToString() + Environment.NewLine,
                Step = (m_startStep++ < m_endStep) ? m_startStep : m_endStep,
                Error = error
            };

            Log(progress, lastStep);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="buildProgress"></param>
        private void Log(BuildProgress buildProgress, bool lastStep)
        {
            // A last-step report jumps straight to m_endStep, whatever the counter holds.
            if (lastStep) buildProgress.Step = m_endStep;

            m_iProgress.Report(buildProgress);
            Utils.Log(buildProgress.Status);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        protected string _T(string text)
        {
            return Utils._T(text);
        }

        #endregion
    }
}
