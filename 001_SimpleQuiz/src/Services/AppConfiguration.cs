namespace SimpleQuiz.Services
{
	public static class AppConfiguration
	{
		/// <summary>
		/// {0} is filled by formatting; for example, 12 gives it_IT_12.mp3.
		/// </summary>
		public const string URL_AUDIOFILE = "https://www.quizaudio.example/Audio/it/it_IT_{0}.mp3"; 
		public const bool ENABLE_DEFAULT_QUESITO_IMAGE = false;
		public const string DEFAULT_QUESITO_IMAGE = "nofigure.png";

		/// <summary>
		/// Intervallo di tempo (in millisecondi) tra ogni controllo di nuovi messaggi
		/// </summary>
		public const double MESSAGES_POLLING_INTERVAL = 5000;
	}
}
