/*
 * Keeps the user's service token alive by exchanging it for a new one on a repeating timer and
 * writing the new token into the shared startup arguments, where later service clients pick it up.
 * StartHeartBeat must run before any tick; StopHeartBeat may be called even if it never did.
 */
using System;
using System.Timers;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Entities;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util.Interfaces;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.TaskSigningService;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.UIServices;
using ZalmeVel.Dss.Desktop.Sbr.Shared.YouSignSbrArgument;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.AutomaticSigning.Util
{
   internal class HearthBeatTimer : IHearthBeatTimer
   {
      private readonly IApplicationSettings _settings;
      private readonly IAutomaticSigningState _state;
      private readonly IEventLogger _logger;
      private readonly IServiceClientFactory _clientFactory;
      private Timer _heartbeatTimer;

      private YouSignSbrArguments Arguments => _state.StartupArguments;

      public HearthBeatTimer(IApplicationSettings settings, IServiceClientFactory clientFactory, IAutomaticSigningState state, IEventLogger logger)
      {
         _settings = settings;
         _clientFactory = clientFactory;
         _state = state;
         _logger = logger;
      }

      public void StartHeartBeat()
      {
         _heartbeatTimer = new Timer();
         // HeartbeatTimeSeconds is converted to milliseconds, so 30 gives 30000; zero or less
         // makes Timer.Interval throw ArgumentException.
         _heartbeatTimer.Interval = _settings.HeartbeatTimeSeconds * 1000;
         _heartbeatTimer.Elapsed += (s, e) => { UpdateHeartBeat(); };
         _heartbeatTimer.Start();
      }

      private void UpdateHeartBeat()
      {
         // The timer is disabled during the call so a slow service cannot cause overlapping
         // refreshes; it is re-enabled only on success, so after the first failure the heartbeat
         // stays stopped.
         _heartbeatTimer.Enabled = false;
         try
         {
            UpdateHeartBeatInternal();
            _heartbeatTimer.Enabled = true;
         }
         catch (Exception e)
         {
            _logger.Error(e);
            _heartbeatTimer.Enabled = false;
         }
      }

      private void UpdateHeartBeatInternal()
      {
         ITaskSigningService client = _clientFactory.BuildTaskSigningService();
         // Only the first three characters of each token are logged; a shorter token makes
         // Substring throw, which ends the heartbeat through UpdateHeartBeat.
         _logger.Info($"Updating token, old: {Arguments.UserToken.Substring(0, 3)}");
         string newToken = client.UpdateToken(userId: Arguments.UserId, userToken: Arguments.UserToken);
         Arguments.UserToken = newToken;
         _logger.Info($"Updated token, new: {newToken.Substring(0, 3)}");
      }

      public void StopHeartBeat()
      {
         _heartbeatTimer?.Stop();
      }
   }
}
