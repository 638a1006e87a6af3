/*
 * Plays audio from a URL string; implementations decide what the bool result signals.
 */
using System;

namespace SimpleQuiz.Services
{
	public interface IAudio
	{
		bool PlayAudio (String url);
	}
}
