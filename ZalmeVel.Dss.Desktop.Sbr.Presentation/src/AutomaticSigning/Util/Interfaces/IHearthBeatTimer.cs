namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces
{
    public interface IHearthBeatTimer
    {
        /// <summary>
        /// StartHeartBeat and StopHeartBeat switch a recurring heartbeat on and off.
        /// </summary>
        void StartHeartBeat();
        void StopHeartBeat();
    }
}
