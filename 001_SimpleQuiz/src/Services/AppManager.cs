/*
 * Holds the signed-in user and the chosen language, and wraps every call to the remote login.php,
 * quiz.php and messages.php endpoints in async methods that return parsed response objects. Each
 * method builds a request object and posts it through the one shared RestService. It reads the
 * body as JSON with Newtonsoft.Json, and turns error statuses, null parses and exceptions into a
 * fallback value instead of throwing. Login stores the parsed user in allievo, saves the
 * credentials to Application.Current.Properties, then runs the OnConnected callbacks; logout runs
 * OnDisconnected and then clears allievo. The constructor publishes the object through the static
 * Instance, so one must be built before anything reads Instance.
 */
using SimpleQuiz.Enums;
using SimpleQuiz.Models;
using SimpleQuiz.Request;
using SimpleQuiz.Response;
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using System.Threading.Tasks;

using static SimpleQuiz.Models.Quiz;

using Xamarin.Forms;
using Xamarin.Essentials;
using SimpleQuiz.Views;

using static SimpleQuiz.Services.RestService;
using System.Linq;
using System.Net.Http;
using SimpleQuiz.Services;

namespace SimpleQuiz.Services
{
	public class AppManager
	{
        /// <summary>
        /// Generic user-facing text that replaces the message when a reply cannot be parsed, parses
        /// to null, or an exception is thrown; error HTTP statuses report the reason phrase
        /// instead.
        /// </summary>
        private const string TEXT_ERROR = "Si è verificato un problema, riprovare più tardi";

        /// <summary>
        /// Short course codes compared by GetNomeCorso and by the CORSI_C lists below; the method
        /// turns them into display labels.
        /// </summary>
        public const string TIPO_CORSO_AB = "PI";
        public const string TIPO_CORSO_AM = "IC";
		public const string TIPO_CORSO_CQC = "QT";
        public const string TIPO_CORSO_2022_CQC = "QQ";
		public const string TIPO_CORSO_2022_CQC_EXT = "EQ";
		public const string TIPO_CORSO_CQC_EXT = "QE";
		public const string TIPO_CORSO_ADR = "PA";
        public const string TIPO_CORSO_C1 = "C1";
        public const string TIPO_CORSO_C2 = "C2";
        public const string TIPO_CORSO_C3 = "C3";
        public const string TIPO_CORSO_C4 = "C4";
        public const string TIPO_CORSO_C5 = "C5";
        public const string TIPO_CORSO_C6 = "C6";
        public const string TIPO_CORSO_C7 = "C7";
        public const string TIPO_CORSO_NAUTICA1 = "N1";
        public const string TIPO_CORSO_NAUTICA2 = "N2";

        
        /// <summary>
        /// Each of these codes is the matching base code with an "R" in front, e.g. TIPO_CORSO_AB
        /// "PI" gives "RPI"; GetNomeCorso gives some of them a REVISIONE label.
        /// </summary>
        public const string TIPO_CORSO_AB_R = "RPI";
        public const string TIPO_CORSO_AM_R = "RIC";
        public const string TIPO_CORSO_CQC_R = "RQT";
        public const string TIPO_CORSO_2022_CQC_R = "RQQ";
        public const string TIPO_CORSO_ADR_R = "RPA";
        public const string TIPO_CORSO_C1_R = "RC1";
        public const string TIPO_CORSO_C2_R = "RC2";
        public const string TIPO_CORSO_C3_R = "RC3";
        public const string TIPO_CORSO_C4_R = "RC4";
        public const string TIPO_CORSO_C5_R = "RC5";
        public const string TIPO_CORSO_C6_R = "RC6";
        public const string TIPO_CORSO_C7_R = "RC7";

        /// <summary>
        /// Groups the seven C codes so a caller can test membership with one Contains call; it is a
        /// public static List, so a change made by any caller is seen by every other.
        /// </summary>
        public static List<string> CORSI_C = new List<string>
        {
            TIPO_CORSO_C1, TIPO_CORSO_C2, TIPO_CORSO_C3, TIPO_CORSO_C4, TIPO_CORSO_C5, TIPO_CORSO_C6, TIPO_CORSO_C7,
        };

        /// <summary>
        /// Same grouping for the R-prefixed C codes, kept in the same order as CORSI_C, so index i
        /// in one list matches index i in the other.
        /// </summary>
        public static List<string> CORSI_C_R = new List<string>
        {
            TIPO_CORSO_C1_R, TIPO_CORSO_C2_R, TIPO_CORSO_C3_R, TIPO_CORSO_C4_R, TIPO_CORSO_C5_R, TIPO_CORSO_C6_R, TIPO_CORSO_C7_R,
        };

        /// <summary>
        /// Maps a course code to its display label with a switch. Codes with no case, such as
        /// TIPO_CORSO_ADR or TIPO_CORSO_C1_R, and a null argument match nothing and return an empty
        /// string, so callers should read "" as no label.
        /// </summary>
        public static string GetNomeCorso(string corso)
        {
            switch (corso)
            {
                case TIPO_CORSO_AB:
                    return "A-B";
                case TIPO_CORSO_AM:
                    return "AM";
				// Stacked cases share one label: "QT" and "QQ" both give "CQC", so the label alone
				// cannot tell the two codes apart.
				case TIPO_CORSO_CQC:
				case TIPO_CORSO_2022_CQC:
					return "CQC";
                case TIPO_CORSO_2022_CQC_EXT:
			    case TIPO_CORSO_CQC_EXT:
				    return "ESTENSIONE CQC";
                case TIPO_CORSO_CQC_R:
                case TIPO_CORSO_2022_CQC_R:
                    return "REVISIONE CQC";
                case TIPO_CORSO_C1:
                    return "C1-C1E PRO.";
                case TIPO_CORSO_C2:
                    return "C1-C1E NON PRO.";
                case TIPO_CORSO_C3:
                    return "C-CE";
                case TIPO_CORSO_C4:
                    return "EST. C1-C1E A C-CE";
                case TIPO_CORSO_C5:
                    return "D1-D1E";
                case TIPO_CORSO_C6:
                    return "D-DE";
                case TIPO_CORSO_C7:
                    return "EST. D1-D1E A D-DE";
                // Both NAUTICA codes enter this branch and the inner switch picks the subtitle,
                // e.g. "N2" gives "NAUTICA (SENZA LIMITE)"; only N1 or N2 reach here, so the empty
                // initial value is always replaced.
                case TIPO_CORSO_NAUTICA1:
                case TIPO_CORSO_NAUTICA2:
                    string nauticaSubTitle = "";
                    switch(corso)
                    {
                        case TIPO_CORSO_NAUTICA1:
                            nauticaSubTitle = "ENTRO 12 MIGLIA";
                            break;
                        case TIPO_CORSO_NAUTICA2:
                            nauticaSubTitle = "SENZA LIMITE";
                            break;
                    }
                    return "NAUTICA (" + nauticaSubTitle + ")";
                case TIPO_CORSO_AB_R:
                    return "REVISIONE A-B";
                case TIPO_CORSO_AM_R:
                    return "REVISIONE AM";
                // Among the RC codes only RC2 and RC3 have a case: RC2 is labelled "REVISIONE
                // C1-C1E-C-CE" and RC3 "REVISIONE D1-D1E-D-DE".
                case TIPO_CORSO_C2_R:
                    return "REVISIONE C1-C1E-C-CE";
                case TIPO_CORSO_C3_R:
                    return "REVISIONE D1-D1E-D-DE";
            }
            return "";
        }

        /// <summary>
        /// Set by the constructor to the most recently created AppManager; it stays null until one
        /// is built.
        /// </summary>
        public static AppManager Instance { get; private set; }
        /// <summary>
        /// The user parsed from the server's login or registration reply. It is null before login,
        /// after a failed login or registration attempt, and after a confirmed logout.
        /// </summary>
        public Allievo allievo { get; private set; } = null;
        /// <summary>
        /// Lifted comparison: when allievo is null the expression compares null with 0 and yields
        /// false, and a user whose id is 0 or less also counts as signed out.
        /// </summary>
        public bool IsAuthenticated { get { return allievo?.id > 0; } }
        /// <summary>
        /// Starts as Italiano and changes only after a successful LoginAllievo.
        /// </summary>
        public LanguageEnum lingua { get; private set; } = LanguageEnum.Italiano;
        public IAudio Audio { get; }

        public string advertisementProjectId = "YOUR_ADVERTISEMENT_PROJECT_ID";

        /// <summary>
        /// Invoked in list order after each successful LoginAllievo; RegistraAcccount does not run
        /// them.
        /// </summary>
        public List<Action> OnConnected = new List<Action>();
        /// <summary>
        /// Invoked in list order after a server-confirmed LogoutAllievo, while allievo still holds
        /// the user.
        /// </summary>
        public List<Action> OnDisconnected = new List<Action>();

        /// <summary>
        /// One RestService shared by every request method, so all calls go through the same URL
        /// building and HTTP handling.
        /// </summary>
        private RestService restService = new RestService();

        /// <summary>
        /// Publishes this object as Instance first. It then resolves IAudio through
        /// DependencyService with GlobalInstance, so every lookup with that target returns the same
        /// object.
        /// </summary>
        public AppManager()
        {
            AppManager.Instance = this;
            this.Audio = DependencyService.Get<IAudio>(DependencyFetchTarget.GlobalInstance);
        }

        /// <summary>
        /// True only when a user is signed in and its tipoAllievo is Standard; with no user it
        /// returns false.
        /// </summary>
        public bool IsLiteVersion()
        {
            return allievo != null && allievo.tipoAllievo == Allievo.TipoAllievo.Standard;
        }

        #region UTENZA E AUTHENTICAZIONE

        /// <summary>
        /// Posts a NewAccountRequest to login.php. On success the reply's message field carries the
        /// new user as JSON, which becomes allievo. The previous user is cleared first, so a failed
        /// registration leaves nobody signed in. Unlike LoginAllievo, it neither saves credentials
        /// nor runs OnConnected.
        /// </summary>
        public async Task<SuccessMessageResponse> RegistraAcccount(string username, string password, string nome, string cognome, string email)
        {
            this.allievo = null;

            SuccessMessageResponse response = new SuccessMessageResponse();
            try
            {
                Uri uri = restService.GetUrl("login.php");
                NewAccountRequest request = new NewAccountRequest()
                {
                    nick = username,
                    pwd = password,
                    cognome = cognome,
                    nome = nome,
                    email = email,
                };

                var httpResponse = await restService.WaitForHttpClient(HttpActionType.HttpPost, uri, request);
                var json = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.IsSuccessStatusCode)
                {
                    response = JsonConvert.DeserializeObject<SuccessMessageResponse>(json);
                    if(response != null)
                    {
                        if (response.success)
                        {
                            try
                            {
                                // message is parsed a second time, as an Allievo; if that text is
                                // not valid user JSON, the catch below turns the success into a
                                // failure.
                                this.allievo = JsonConvert.DeserializeObject<Allievo>(response.message);
                            }
                            catch
                            {
                                this.allievo = null;
                                response.success = false;
                                response.message = TEXT_ERROR;
                            }
                        }
                    }
                    else
                    {
                        // A body that parses to null, such as the literal null, yields a fresh
                        // response whose message is TEXT_ERROR.
                        response = new SuccessMessageResponse() { message = TEXT_ERROR };
                    }
                }
                else
                {
                    
                    // Error statuses keep the initial response and report the reason phrase, or
                    // the status enum name when the phrase is empty, e.g. a 500 with no phrase
                    // gives "HTTP InternalServerError".
                    response.message = string.IsNullOrEmpty(httpResponse.ReasonPhrase) ? "HTTP " + httpResponse.StatusCode.ToString() : httpResponse.ReasonPhrase;
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from the request, reading the body or parsing, keeps the
                // current response object and replaces only its message.
                response.message = TEXT_ERROR;
            }
            return response;
        }

        /// <summary>
        /// Same flow as RegistraAcccount, but with a LoginRequest whose language is the enum's
        /// integer as a string, e.g. 1 is sent as "1". On success it also stores the language and
        /// the credentials in Application.Current.Properties, persists them, then runs OnConnected.
        /// </summary>
        public async Task<SuccessMessageResponse> LoginAllievo(string username, string password, string codiceScuola, LanguageEnum lingua)
        {
            this.allievo = null;

            SuccessMessageResponse response = new SuccessMessageResponse();
            try
            {
                Uri uri = restService.GetUrl("login.php");
                LoginRequest request = new LoginRequest()
                {
                    Username = username,
                    Password = password,
                    CodiceScuola = codiceScuola,
                    Lingua = ((int)lingua).ToString(),
                };

                var httpResponse = await restService.WaitForHttpClient(HttpActionType.HttpPost, uri, request);
                var json = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.IsSuccessStatusCode)
                {
                    response = JsonConvert.DeserializeObject<SuccessMessageResponse>(json);
                    if (response != null)
                    {
                        if (response.success)
                        {
                            try
                            {
                                this.allievo = JsonConvert.DeserializeObject<Allievo>(response.message);
                                this.lingua = lingua;
                                // Stored under the keys Username, Password, Scuola and Lingua so
                                // the values can be read back from Properties later; the language
                                // is kept as its integer.
                                Application.Current.Properties["Username"] = username;
                                Application.Current.Properties["Password"] = password;
                                Application.Current.Properties["Scuola"] = codiceScuola;
                                Application.Current.Properties["Lingua"] = (int)lingua;

                                // Persists the dictionary now; a failure here falls into the catch
                                // below and turns the whole login into a failure.
                                await Application.Current.SavePropertiesAsync();
                            }
                            catch
                            {
                                // Clears the user even when parsing succeeded and only saving
                                // failed, so a half-finished login leaves nobody signed in.
                                this.allievo = null;
                                response.success = false;
                                response.message = TEXT_ERROR;
                            }
                        }
                    }
                    else
                    {
                        response = new SuccessMessageResponse() { message = TEXT_ERROR };
                    }
                }
                else
                {
                    response.message = string.IsNullOrEmpty(httpResponse.ReasonPhrase) ? "HTTP " + httpResponse.StatusCode.ToString() : httpResponse.ReasonPhrase;
                }
            }
            catch (Exception ex)
            {
                response.message = TEXT_ERROR;
            }
            // Callbacks fire only after the state is set and saved, so they can read allievo and
            // lingua; this runs outside the try, so an exception thrown by a callback escapes the
            // method.
            if(response.success)
            {
                OnConnected?.ForEach((callback) => { callback.Invoke(); });
            }
            return response;
        }

        /// <summary>
        /// Posts a LogoutRequest to login.php. Only when the reply reports success does it run
        /// OnDisconnected and then clear allievo; on any failure the user stays signed in locally.
        /// It does not touch the saved Properties.
        /// </summary>
        public async Task<SuccessMessageResponse> LogoutAllievo()
        {
            SuccessMessageResponse response = new SuccessMessageResponse();
            try
            {
                Uri uri = restService.GetUrl("login.php");
                LogoutRequest request = new LogoutRequest();

                var httpResponse = await restService.WaitForHttpClient(HttpActionType.HttpPost, uri, request);
                var json = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.IsSuccessStatusCode)
                {
                    response = JsonConvert.DeserializeObject<SuccessMessageResponse>(json);
                    if (response == null)
                    {
                        response = new SuccessMessageResponse() { message = TEXT_ERROR };
                    }
                }
                else
                {
                    response.message = string.IsNullOrEmpty(httpResponse.ReasonPhrase) ? "HTTP " + httpResponse.StatusCode.ToString() : httpResponse.ReasonPhrase;
                }
            }
            catch (Exception ex)
            {
                response.message = TEXT_ERROR;
            }
            if (response.success)
            {                
                OnDisconnected?.ForEach((callback) => { callback.Invoke(); });
                // Cleared after the callbacks, so the HomePage they show does not sign in again
                // with the credentials that are removed after this call.
                this.allievo = null;
            }

            return response;
        }

        #endregion

        #region QUIZ

        /// <summary>
        /// Fetches the topic list from quiz.php and never returns null: an error status, a null
        /// parse or an exception gives a response whose results is an empty array, so callers can
        /// enumerate it directly.
        /// </summary>
        public async Task<LoadArgomentiResponse> CaricaArgomenti()
        {
            LoadArgomentiResponse response = null;
            try
            {
                Uri uri = restService.GetUrl("quiz.php");
                LoadArgomentiRequest request = new LoadArgomentiRequest();

                var httpResponse = await restService.WaitForHttpClient(HttpActionType.HttpPost, uri, request);
                var json = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.IsSuccessStatusCode)
                {
                    var x = JsonConvert.DeserializeObject<LoadArgomentiResponse>(json);
                    if (x != null)
                    {
                        response = x;
                    }
                }
            }
            
            catch (Exception ex)
            {
                response = null;
            }
            return response ?? new LoadArgomentiResponse() { results = new ArgomentoQuiz[0] };
        }

        /// <summary>
        /// Fetches the quiz sheets. The reply carries maxErrori once for the whole list, so it is
        /// copied onto each item before that item's Loaded runs, and the value is already set when
        /// Loaded is called.
        /// </summary>
        public async Task<LoadSchedeResponse> CaricaSchede()
        {
            LoadSchedeResponse response = null;
            try
            {
                Uri uri = restService.GetUrl("quiz.php");
                LoadSchedeRequest request = new LoadSchedeRequest();

                var httpResponse = await restService.WaitForHttpClient(HttpActionType.HttpPost, uri, request);
                var json = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.IsSuccessStatusCode)
                {
                    var x = JsonConvert.DeserializeObject<LoadSchedeResponse>(json);
                    if (x != null)
                    {
                        response = x;
                        // The null-conditional Count skips the loop when results is null as well
                        // as when it is empty.
                        if (response.results?.Count() > 0)
                        {
                            foreach (var item in response.results)
                            {
                                item.maxErrori = response.maxErrori;
                                item.Loaded();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                response = null;
            }
            // Failures give a default-constructed LoadSchedeResponse rather than null.
            return response ?? new LoadSchedeResponse();
        }

        /// <summary>
        /// Fetches the statistics; an error status, a null parse or an exception gives a
        /// default-constructed Statistiche rather than null.
        /// </summary>
        public async Task<Models.Quiz.Statistiche> CaricaStatistiche()
        {
            Models.Quiz.Statistiche response = null;
            try
            {
                Uri uri = restService.GetUrl("quiz.php");
                StatisticsRequest request = new StatisticsRequest();

                var httpResponse = await restService.WaitForHttpClient(HttpActionType.HttpPost, uri, request);
                var json = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.IsSuccessStatusCode)
                {
                    var x = JsonConvert.DeserializeObject<Models.Quiz.Statistiche>(json);
                    if (x != null)
                    {
                        response = x;
                    }
                }
            }
            catch (Exception ex)
            {
                response = null;
            }
            return response ?? new Models.Quiz.Statistiche();
        }

        /// <summary>
        /// Asks quiz.php for a new quiz, sending each bool as 1 or 0. For example, esercitazione
        /// and ripassoErrori true give ex 1 and riperr 1, with completa, difficili and redo 0.
        /// Loaded runs on the parsed quiz before it is returned. Unlike the loaders above, it
        /// returns null on any failure, so callers must check the result.
        /// </summary>
        public async Task<Models.Quiz> CreaScheda(bool esercitazione, string argomenti = "", string categoria = "", long id = 0, bool completamento = false, bool ripassoErrori = false, bool erroriDifficili = false, bool redo = false)
        {
            Models.Quiz response = null;
            try
            {
                Uri uri = restService.GetUrl("quiz.php");
                NewQuizRequest request = new NewQuizRequest()
                {
                    ex = esercitazione ? 1 : 0,
                    arg = argomenti,
                    cat = categoria,
                    id = id,
                    completa = completamento ? 1 : 0,
                    riperr = ripassoErrori ? 1 : 0,
                    difficili = erroriDifficili ? 1 : 0,
                    redo = redo ? 1 : 0,
                };

                var httpResponse = await restService.WaitForHttpClient(HttpActionType.HttpPost, uri, request);
                var json = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.IsSuccessStatusCode)
                {
                    var x = JsonConvert.DeserializeObject<Models.Quiz>(json);
                    if (x != null)
                    {
                        response = x;
                        if(response != null)
                        {
                            response.Loaded();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                response = null;
            }
            return response;
        }

        /// <summary>
        /// Posts the finished quiz with its luogo and the time as a string, e.g. 754 becomes "754".
        /// A null scheda throws while the request is built, and the catch turns that into the
        /// TEXT_ERROR reply; failures return that reply, never null.
        /// </summary>
        public async Task<SuccessMessageResponse> SalvaScheda(Models.Quiz scheda, int tempo, string[] risposte)
        {
            SuccessMessageResponse response = null;
            try
            {
                Uri uri = restService.GetUrl("quiz.php");
                SaveQuizRequest request = new SaveQuizRequest()
                {
                    Quiz = scheda,
                    Luogo = scheda.luogo,
                    Tempo = tempo.ToString()
                };

                var httpResponse = await restService.WaitForHttpClient(HttpActionType.HttpPost, uri, request);
                var json = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.IsSuccessStatusCode)
                {
                    response = JsonConvert.DeserializeObject<SuccessMessageResponse>(json);
                }
            }
            catch (Exception ex)
            {
                response = null;
            }
            return response ?? new SuccessMessageResponse() { message = TEXT_ERROR };
        }

        /// <summary>
        /// Fetches the explanation for one question id; an error status, a null parse or an
        /// exception returns null, so callers must check.
        /// </summary>
        public async Task<Models.Quiz.Spiegazione> CaricaSpiegazione(long Quesito_ID)
        {
            Models.Quiz.Spiegazione response = null;
            try
            {
                Uri uri = restService.GetUrl("quiz.php");
                LoadSpiegazioneRequest request = new LoadSpiegazioneRequest()
                {
                    id = Quesito_ID
                };

                var httpResponse = await restService.WaitForHttpClient(HttpActionType.HttpPost, uri, request);
                var json = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.IsSuccessStatusCode)
                {
                    response = JsonConvert.DeserializeObject<Models.Quiz.Spiegazione>(json);
                }
            }
            catch (Exception ex)
            {
                response = null;
            }
            return response;
        }

        #endregion

        #region MESSAGGI

        /// <summary>
        /// Asks messages.php for the first page only, with a limit of 100; failures return a
        /// default-constructed response.
        /// </summary>
        public async Task<LoadUnreadMessagesResponse> CaricaMessaggiNonLetti()
        {
            LoadUnreadMessagesResponse response = null;
            try
            {
                LoadUnreadMessagesRequest request = new LoadUnreadMessagesRequest()
                {
                    page = 1,
                    limit = 100
                };

                Uri uri = restService.GetUrl("messages.php");

                var httpResponse = await restService.WaitForHttpClient(HttpActionType.HttpPost, uri, request);
                var json = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.IsSuccessStatusCode)
                {
                    response = JsonConvert.DeserializeObject<LoadUnreadMessagesResponse>(json);
                }
            }
            catch
            {
                response = null;
            }
            return response ?? new LoadUnreadMessagesResponse();
        }

        /// <summary>
        /// page counts from 1 and pageSize is sent as limit; failures return a default
        /// LoadMessagesResponse, never null.
        /// </summary>
        public async Task<LoadMessagesResponse> LoadMessages(int pageSize, int page = 1)
        {
            LoadMessagesResponse response = null;
            try
            {
                LoadMessagesRequest request = new LoadMessagesRequest()
                {
                    page = page,
                    limit = pageSize
                };

                Uri uri = restService.GetUrl("messages.php");

                var httpResponse = await restService.WaitForHttpClient(HttpActionType.HttpPost, uri, request);
                var json = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.IsSuccessStatusCode)
                {
                    response = JsonConvert.DeserializeObject<LoadMessagesResponse>(json);
                }
            }
            catch
            {
                response = null;
            }
            return response ?? new LoadMessagesResponse();
        }

        /// <summary>
        /// Loads one conversation by its id, with the same fallback to a default-constructed
        /// response on any failure.
        /// </summary>
        public async Task<LoadMessageConversationResponse> LoadMessageConversation(long idConversazione)
        {
            LoadMessageConversationResponse response = null;
            try
            {
                LoadMessageConversationRequest request = new LoadMessageConversationRequest()
                {
                    Id = idConversazione
                };

                Uri uri = restService.GetUrl("messages.php");

                var httpResponse = await restService.WaitForHttpClient(HttpActionType.HttpPost, uri, request);
                var json = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.IsSuccessStatusCode)
                {
                    response = JsonConvert.DeserializeObject<LoadMessageConversationResponse>(json);
                }
            }
            catch
            {
                response = null;
            }
            return response ?? new LoadMessageConversationResponse();
        }

        /// <summary>
        /// Single-id form: it wraps the id in a one-element array and delegates to the sequence
        /// form.
        /// </summary>
        public async Task<SuccessMessageResponse> SetMessageUnread(long id, bool unread)
        {
            return await SetMessageUnread(new long[] { id }, unread);
        }

        /// <summary>
        /// Sends the ids as one comma-separated string, e.g. 5, 12 and 40 become "5,12,40"; a null
        /// or empty sequence sends an empty string. Passing unread true sends 1 in Read, and false
        /// sends 0. Failures return a default response.
        /// </summary>
        public async Task<SuccessMessageResponse> SetMessageUnread(IEnumerable<long> id, bool unread)
        {
            SuccessMessageResponse response = null;
            try
            {
                StringBuilder sb = new StringBuilder();
                if (id != null)
                {
                    foreach (var item in id)
                    {
                        // The comma goes before every item but the first, so the string has no
                        // leading or trailing comma.
                        if (sb.Length > 0)
                        {
                            sb.Append(",");
                        }
                        sb.Append(item);
                    }
                }

                SetMessageUnreadRequest request = new SetMessageUnreadRequest()
                {
                    Id = sb.ToString(),
                    Read = unread ? 1 : 0
                };

                Uri uri = restService.GetUrl("messages.php");

                var httpResponse = await restService.WaitForHttpClient(HttpActionType.HttpPost, uri, request);
                var json = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.IsSuccessStatusCode)
                {
                    response = JsonConvert.DeserializeObject<SuccessMessageResponse>(json);
                }
            }
            catch
            {
                response = null;
            }
            return response ?? new SuccessMessageResponse();
        }

        /// <summary>
        /// Posts the subject, text and idMessaggio to messages.php and returns the parsed
        /// SendMessageResponse, or a default-constructed one on an error status, a null parse or an
        /// exception.
        /// </summary>
        public async Task<SendMessageResponse> SendNewMessage(string oggetto, string testo, long idMessaggio)
        {
            SendMessageResponse response = null;
            try
            {
                SendMessageRequest request = new SendMessageRequest()
                {
                    Oggetto = oggetto,
                    Testo = testo,
                    IdMessaggio = idMessaggio
                };

                Uri uri = restService.GetUrl("messages.php");

                var httpResponse = await restService.WaitForHttpClient(HttpActionType.HttpPost, uri, request);
                var json = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.IsSuccessStatusCode)
                {
                    response = JsonConvert.DeserializeObject<SendMessageResponse>(json);
                }
            }
            catch
            {
                response = null;
            }
            return response ?? new SendMessageResponse();
        }

        #endregion
    }
}
