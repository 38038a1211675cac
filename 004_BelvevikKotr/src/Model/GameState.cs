using Belvevik.Kotr.Service;
using Belvevik.Server.Core;

namespace Belvevik.Kotr.Model
{
	/*
	 * A class that should act as a FSM.
	*/
	public class GameState
	{
		/// <summary>
		/// Order of start-up: UNINITIALISED, then INITIALISING, INITIALISED and RUNNING. After
		/// that, only RUNNING, INCONSISTENT and FATAL move between each other.
		/// </summary>
		public enum GameStates
		{
			UNINITIALISED,
			INITIALISING,
			INITIALISED,
			RUNNING,
			INCONSISTENT,
			FATAL
		}

		private ServerContext _ctx;
		private int _unstableThreshold;
		private int _fatalThreshold;

		/// <summary>
		/// The thresholds are compared with RecentErrorPercentage and are expected so that unstable
		/// is at most fatal; otherwise INCONSISTENT can jump straight back to RUNNING.
		/// </summary>
		internal GameState(ServerContext ctx,
		                   int unstableThreshold,
		                   int fatalThreshold
		                   )
		{
			CurrentState = GameStates.UNINITIALISED;

			_ctx = ctx;

			_unstableThreshold = unstableThreshold;
			_fatalThreshold = fatalThreshold;
		}

		public GameStates CurrentState
		{
			get;
			private set;
		}

		/// <summary>
		/// Moves at most one step per call and returns true only when the state changed, so a
		/// caller must call it repeatedly to walk through several stages.
		/// </summary>
		internal bool UpdateState()
		{
            switch (CurrentState)
            {
                case GameStates.UNINITIALISED:
                    //Stage 1
                    //Check we have static game config loaded
                    if (_ctx.Api.Models.FetchModel<StaticModel>() != null)
                    {
                        CurrentState = GameStates.INITIALISING;
                        return true;
                    }
                    break;
                case GameStates.INITIALISING:
                    //Stage 2
                    //Check that we have static and dynamic game config
                    if (_ctx.Api.Models.FetchModel<StaticModel>() != null && _ctx.Api.Models.FetchModel<Kingdom>() != null)
                    {
                        CurrentState = GameStates.INITIALISED;
                        return true;
                    }
                    break;
                case GameStates.INITIALISED:
                    //Stage 3
                    //Check that we are pulling down dynamic data succesfully
                   if (_ctx.Api.Services.GetService<GameService>().SyncsRunning)
                   {
                        CurrentState = GameStates.RUNNING;
                        return true;
                    }
                    break;
                // RUNNING never goes straight to FATAL; a big error spike takes two calls to get
                // there.
                case GameStates.RUNNING:
                    //Stage 4
                    //Check that everything is still fine
                    if (_ctx.Internals.Stats.RecentErrorPercentage > _unstableThreshold)
                    {
                        CurrentState = GameStates.INCONSISTENT;
                        return true;
                    }
                    break;
                case GameStates.INCONSISTENT:
                    //Stage 5
                    //Check how bad the situation is
                    
                    //If it's too bad, we're in a mess
                    if (_ctx.Internals.Stats.RecentErrorPercentage > _fatalThreshold)
                    {
                        CurrentState = GameStates.FATAL;
                        return true;
                    }
                    //If it's too good, back to running
                    else if (_ctx.Internals.Stats.RecentErrorPercentage <= _unstableThreshold)
                    {
                        CurrentState = GameStates.RUNNING;
                        return true;
                    }
                    break;
                case GameStates.FATAL:
                    //Stage 6
                    //Check if things have manager to get better
                    
                    //Check if things are now running nicely
                    if (_ctx.Internals.Stats.RecentErrorPercentage <= _unstableThreshold)
                    {
                        CurrentState = GameStates.RUNNING;
                        return true;
                    }
                    //Check if things have at least stabilised
                    else if (_ctx.Internals.Stats.RecentErrorPercentage <= _fatalThreshold)
                    {
                        CurrentState = GameStates.INCONSISTENT;
                        return true;
                    }
                    break;
            }

			return false;
		}
	}
}
