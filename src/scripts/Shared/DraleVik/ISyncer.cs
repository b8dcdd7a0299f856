/*
 * Sync job contract exposing busy state, status, error description and last finish times; Stop,
 * StartSync and Update each return the Syncer.
 */
using System;

namespace DraleVik
{
	public interface ISyncer
	{
		string ErrorDescription { get; }

		bool IsBusy { get; }

		DateTime LastFinishTime { get; }

		DateTime LastSuccessfulFinishTime { get; }

		string StatusMessage { get; }

		Syncer Stop();

		Syncer StartSync();

		Syncer Update();
	}
}
