// Stand-in for the school's web service (login.php, quiz.php, messages.php), which can't be had
// here. It does the real work from its own data file (school.json beside it, or --data): it signs
// students in, makes quiz sheets from its questions, grades and keeps the saved sheets, counts the
// statistics and keeps the messages, marking a thread read when it is opened. Registered
// students, sheets and messages live in memory.
// The app posts form fields named after its Request classes and reads JSON shaped as its Models.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

/// <summary>
/// Builds the web app: every POST, whatever its path, goes to one School, chosen by the path's last
/// segment, so ".../api/quiz.php" and "quiz.php" reach the same handler.
/// </summary>
public static class SchoolServer
{
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        // Keeps ASP.NET Core's per-request information logs out of the console, while its warnings
        // and errors still show.
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();
        // The "data" setting (--data on the command line) picks the file; otherwise school.json
        // beside the binaries. One School serves the whole run, so its in-memory students, sheets
        // and messages last until the process stops.
        var school = new School(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "school.json"));
        app.MapPost("/{**path}", async (HttpContext context, string path) =>
        {
            // Each field becomes one string; a key posted more than once comes out as its values
            // joined with commas, as StringValues.ToString gives.
            var form = (await context.Request.ReadFormAsync()).ToDictionary(x => x.Key, x => x.Value.ToString());
            // Requests run one at a time against the shared School, because register, save and
            // send add to plain lists that other requests read.
            lock (school)
                return school.Answer(Path.GetFileName(path), new Form(form));
        });
        return app;
    }
}

/// <summary>
/// Never yields null: a field that is missing or posted as null reads as "".
/// </summary>
public class Form
{
    private readonly Dictionary<string, string> fields;

    public Form(Dictionary<string, string> fields)
    {
        this.fields = fields;
    }

    public string this[string name] => fields.TryGetValue(name, out var value) ? value ?? "" : "";

    /// <summary>
    /// A missing or non-numeric field gives 0 ("12" gives 12, "abc" gives 0), and the handlers take
    /// 0 as "none": no saved sheet to reopen, no thread to reply to.
    /// </summary>
    public long Long(string name) => long.TryParse(this[name], out var value) ? value : 0;
}

public class School
{
    /// <summary>
    /// Reading is case-insensitive so school.json may differ in case from the classes; writing
    /// keeps names exactly as declared, so anonymous members such as QuizSchede_2010 go out
    /// unchanged, and every DateTime goes through DateConverter.
    /// </summary>
    public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
    {
        PropertyNameCaseInsensitive = true,
        Converters = { new DateConverter() }
    };

    private readonly SchoolData data;
    /// <summary>
    /// Saved sheets of all students; a sheet's Id is its position plus one, so ids run 1, 2, 3 in
    /// the order sheets are saved.
    /// </summary>
    private readonly List<Sheet> sheets = new List<Sheet>();
    /// <summary>
    /// Every message, seeded or sent; Id is likewise the count before adding plus one.
    /// </summary>
    private readonly List<Message> messages = new List<Message>();

    /// <summary>
    /// Each student's school code and id are overwritten with the single school's, and each
    /// question gets its topic's id so topic filters and statistics can find it. Seed messages
    /// become messages from the school (Mittente 1), numbered 1, 2, ... in file order and left
    /// unread, since Letto starts at 0.
    /// </summary>
    public School(string dataFile)
    {
        data = JsonSerializer.Deserialize<SchoolData>(File.ReadAllText(dataFile), Json);
        foreach (var student in data.students)
        {
            student.cod_scuola = data.school.codice;
            student.id_scuola = data.school.id;
        }
        foreach (var topic in data.courses.Values.SelectMany(c => c.argomenti))
            topic.quesiti.ForEach(q => q.Argomento_ID = topic.Argomento_ID);
        foreach (var seed in data.messaggi)
            messages.Add(new Message
            {
                Id = messages.Count + 1, IdAllievo = seed.IdAllievo, IdScuola = data.school.id, Mittente = 1, IdMessaggio = seed.IdMessaggio,
                Oggetto = seed.Oggetto, Messaggio = seed.Messaggio, DataInvio = seed.DataInvio, UltimoAggiornamento = seed.DataInvio
            });
    }

    /// <summary>
    /// Only login.php answers without credentials; every other page needs auth_uid, auth_un and
    /// auth_sc to match one student, or gets a 401 with a success=false body. A known student
    /// asking for an unknown page gets 404.
    /// </summary>
    public IResult Answer(string page, Form form)
    {
        if (page == "login.php")
            return Login(form);
        // The id is compared as text, so auth_uid "7" matches student 7 but "07" does not.
        var student = data.students.FirstOrDefault(s => s.id.ToString() == form["auth_uid"] && s.nick == form["auth_un"] && s.cod_scuola == form["auth_sc"]);
        if (student == null)
            return Reply(new { success = false, message = "Utente non riconosciuto: accedere di nuovo" }, StatusCodes.Status401Unauthorized);
        switch (page)
        {
            case "quiz.php":
                return Quiz(student, form);
            case "messages.php":
                return Messages(student, form);
        }
        return Results.NotFound();
    }

    /// <summary>
    /// Serializes here with the shared options instead of Results.Json, so the DateConverter and
    /// the declared names are used.
    /// </summary>
    private static IResult Reply(object body, int status = StatusCodes.Status200OK)
    {
        return Results.Text(JsonSerializer.Serialize(body, Json), "application/json", statusCode: status);
    }

    /// <summary>
    /// When message carries an object (a student, a saved sheet), that object is already a JSON
    /// string, so the reply holds JSON inside a JSON string and the reader must parse message a
    /// second time.
    /// </summary>
    private static IResult Done(bool success, string message)
    {
        return Reply(new { success, message });
    }

    #region login.php

    /// <summary>
    /// Signs in, registers or logs out; logout changes nothing here and only answers success, and
    /// an unknown action gives 404.
    /// </summary>
    private IResult Login(Form form)
    {
        switch (form["action"])
        {
            case "login_allievo":
                // All three fields must match exactly, case included.
                var student = data.students.FirstOrDefault(s => s.nick == form["Username"] && s.password == form["Password"] && s.cod_scuola == form["CodiceScuola"]);
                if (student == null)
                    return Done(false, "Nome utente, password o codice scuola errati");
                return Done(true, JsonSerializer.Serialize(Allievo(student), Json));
            case "register":
                if (form["nick"] == "" || form["pwd"] == "" || form["email"] == "")
                    return Done(false, "Nome utente, password e indirizzo e-mail sono obbligatori");
                // Nicks are compared with ==, so "Anna" and "anna" count as different nicks.
                if (data.students.Any(s => s.nick == form["nick"]))
                    return Done(false, "Il nome utente è già in uso");
                // A new student takes the highest id plus one, the "PI" course and an empty school
                // code, so they sign in with an empty CodiceScuola and pass the auth_sc check with
                // "".
                var registered = new Student
                {
                    id = data.students.Max(s => s.id) + 1, nick = form["nick"], password = form["pwd"], nome = form["nome"],
                    cognome = form["cognome"], email = form["email"], telefono = "", tipo_corso = "PI", cod_scuola = ""
                };
                data.students.Add(registered);
                return Done(true, JsonSerializer.Serialize(Allievo(registered), Json));
            case "logout_allievo":
                return Done(true, "");
        }
        return Results.NotFound();
    }

    /// <summary>
    /// The public shape of a student: the id is sent twice, as id and id_allievo, and the password
    /// is left out.
    /// </summary>
    private static object Allievo(Student s)
    {
        return new
        {
            s.id, id_allievo = s.id, s.id_scuola, s.nick, s.cod_scuola, s.cognome, s.nome, s.telefono, s.email, s.tipo_corso, s.tipoAllievo
        };
    }

    #endregion

    #region quiz.php

    /// <summary>
    /// The course is looked up by the student's tipo_corso, and mine holds only this student's
    /// sheets, so lists and statistics never show other students' work.
    /// </summary>
    private IResult Quiz(Student student, Form form)
    {
        var course = data.courses[student.tipo_corso];
        var mine = sheets.Where(s => s.StudentId == student.id).ToList();
        switch (form["action"])
        {
            case "args":
                var topics = course.argomenti.Select(t => TopicStats(t, mine)).ToList();
                return Reply(new { results = topics, total = topics.Count });
            case "quiz":
                return NewQuiz(student, course, mine, form);
            case "save":
                return Save(student, course, form);
            case "list":
                // Newest first, since a higher Id was saved later; every listed sheet is
                // read-only.
                var list = mine.OrderByDescending(s => s.Id).Select(s => new
                {
                    QuizSchede_2010 = s.Id, readOnly = 1, s.tipoScheda, s.luogo, s.tempo, s.Errori, s.Giorno, s.TipoCorso
                }).ToList();
                return Reply(new { results = list, total = list.Count, course.maxErrori });
            case "stats":
                // Pass or fail uses the course's current maxErrori. The averages are whole-number
                // divisions: sheets with 3 and 4 errors give 7 / 2 = 3.
                return Reply(new
                {
                    schede = mine.Count,
                    promosso = mine.Count(s => s.Errori <= course.maxErrori),
                    bocciato = mine.Count(s => s.Errori > course.maxErrori),
                    course.maxErrori,
                    mediaErroriScheda = mine.Count == 0 ? 0 : mine.Sum(s => s.Errori) / mine.Count,
                    mediaTempoScheda = mine.Count == 0 ? 0 : mine.Sum(s => s.tempo) / mine.Count,
                    argomenti = course.argomenti.Select(t => TopicStats(t, mine))
                });
            case "get_spiegazione":
                var id = form.Long("id");
                // The first lesson listing the question wins; with none the body is JSON null.
                // Every page echoes the asked question id.
                var lezione = data.lezioni.FirstOrDefault(l => l.quesiti.Contains(id));
                return Reply(lezione == null ? null : new
                {
                    lezione.Lezione_ID,
                    pagine = lezione.pagine.Select(p => new
                    {
                        p.Pagina_ID, Quesito_ID = id, lezione.Lezione_ID, p.Testo, ImagePath = "", UrlImage = p.UrlImage ?? "", UrlThumb = "", p.Altri
                    })
                });
        }
        return Results.NotFound();
    }

    /// <summary>
    /// Each answer of the student's saved sheets, with its question; "" is an unanswered one.
    /// </summary>
    private static IEnumerable<(Question quesito, string risposta)> Answers(IEnumerable<Sheet> of)
    {
        // Pairs question i with answer i of the same sheet; Save makes risposte exactly as long as
        // quesiti, which keeps the index in range.
        return of.SelectMany(s => s.quesiti.Select((q, i) => (q, s.risposte[i])));
    }

    /// <summary>
    /// Only answered attempts count. Example: a 10-question topic, q1 wrong in one sheet and right
    /// in another, q2 right once: 3 answers, Fatti 2, Esatte 2 (q1 was right once), Corretti 2,
    /// Completamento 2*100/10 = 20, Comprensione 2*100/3 = 66 by integer division, Errori 1.
    /// </summary>
    private static object TopicStats(Topic topic, List<Sheet> mine)
    {
        var answers = Answers(mine).Where(a => a.quesito.Argomento_ID == topic.Argomento_ID && a.risposta != "").ToList();
        var fatti = answers.Select(a => a.quesito.Quesito_ID).Distinct().Count();
        var esatte = answers.Where(a => a.quesito.Risposta == a.risposta).Select(a => a.quesito.Quesito_ID).Distinct().Count();
        var corretti = answers.Count(a => a.quesito.Risposta == a.risposta);
        return new
        {
            topic.Argomento_ID, topic.Argomento, topic.Descrizione, FImage = "",
            Quesiti = topic.quesiti.Count, Fatti = fatti, Esatte = esatte,
            Completamento = topic.quesiti.Count == 0 ? 0 : fatti * 100 / topic.quesiti.Count,
            Comprensione = answers.Count == 0 ? 0 : corretti * 100 / answers.Count,
            Errori = answers.Count - corretti, Corretti = corretti
        };
    }

    /// <summary>
    /// A positive id reopens one of the student's own sheets, or gives null. Otherwise the course's
    /// questions are filtered by the request fields and cut to the course's size.
    /// </summary>
    private IResult NewQuiz(Student student, Course course, List<Sheet> mine, Form form)
    {
        var id = form.Long("id");
        if (id > 0)
        {
            var saved = mine.FirstOrDefault(s => s.Id == id);
            // Sheet.tempo is in minutes, so it is multiplied by 60 here to give seconds.
            return Reply(saved == null ? null : SavedSheet(saved, saved.tempo * 60));
        }

        var pool = course.argomenti.SelectMany(t => t.quesiti).ToList();
        // Only the QT and RQT courses honour "cat"; for any other course the field is ignored.
        var cqc = student.tipo_corso == "QT" || student.tipo_corso == "RQT";
        var categoria = form["cat"];
        if (cqc && categoria != "")
            pool = pool.Where(q => q.Categoria == categoria).ToList();
        // "arg" holds topic ids separated by semicolons: "3;5" keeps topics 3 and 5, and an empty
        // value keeps every topic.
        var argomenti = form["arg"].Split(';', StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToList();
        if (argomenti.Count > 0)
            pool = pool.Where(q => argomenti.Contains(q.Argomento_ID)).ToList();
        if (form["completa"] == "1")
        {
            // Any non-empty answer in any of the student's sheets counts as done, right or wrong.
            var fatti = Answers(mine).Where(a => a.risposta != "").Select(a => a.quesito.Quesito_ID).ToHashSet();
            pool = pool.Where(q => !fatti.Contains(q.Quesito_ID)).ToList();
        }
        if (form["riperr"] == "1" || form["difficili"] == "1")
        {
            // The student's own errors, or everybody's for the difficult questions.
            var errori = Answers(form["riperr"] == "1" ? mine : sheets).Where(a => a.quesito.Risposta != a.risposta)
                .GroupBy(a => a.quesito.Quesito_ID).ToDictionary(g => g.Key, g => g.Count());
            // Only questions missed at least once stay, most-missed first; equal counts keep the
            // course order, because OrderByDescending is stable and this branch is not shuffled.
            pool = pool.Where(q => errori.ContainsKey(q.Quesito_ID)).OrderByDescending(q => errori[q.Quesito_ID]).ToList();
        }
        else
        {
            var shuffled = pool.ToArray();
            // Random.Shared.Shuffle needs .NET 8 or later.
            Random.Shared.Shuffle(shuffled);
            pool = shuffled.ToList();
        }

        // A topic sheet wins over practice: with "arg" set, "ex" is not looked at. A CQC request
        // with cat "3", no topics and ex "0" gives "SCHEDA ESAME(M)".
        var tipoScheda = argomenti.Count > 0 ? "SCHEDA X ARGOMENTO" : form["ex"] == "1" ? "SCHEDA ESERCITAZIONE" : "SCHEDA ESAME";
        if (cqc && categoria == "3")
            tipoScheda += "(M)";
        else if (cqc && categoria == "2")
            tipoScheda += "(P)";
        // Id 0 and an empty answer list mark a sheet not yet saved. Take gives fewer than domande
        // questions when the pool is smaller, and tempo here is the course's seconds.
        return Reply(new
        {
            QuizSchede_2010 = 0, readOnly = 0, abilitaSpiegazione = 1, tipoScheda, luogo = "APP%",
            quesiti = pool.Take(course.domande), risposte = new string[0], course.tempo, course.maxErrori, TipoCorso = student.tipo_corso
        });
    }

    /// <summary>
    /// The whole sheet comes as JSON in the "Quiz" field; it is refused if it is empty or holds a
    /// question id outside the student's course.
    /// </summary>
    private IResult Save(Student student, Course course, Form form)
    {
        var quiz = JsonNode.Parse(form["Quiz"]);
        var domande = course.argomenti.SelectMany(t => t.quesiti).ToDictionary(q => q.Quesito_ID);
        var ids = quiz["quesiti"].AsArray().Select(q => (long)q["Quesito_ID"]).ToList();
        if (ids.Count == 0 || ids.Any(q => !domande.ContainsKey(q)))
            return Done(false, "La scheda non è valida");
        // Null answers become "". The list is then fitted to the questions: missing answers are
        // padded with "" and extra ones are dropped.
        var risposte = quiz["risposte"]?.AsArray().Select(r => (string)r ?? "").ToList() ?? new List<string>();
        // The stored questions are the course's own Question objects, looked up by id, so the
        // grade never relies on a Risposta sent by the app.
        var sheet = new Sheet
        {
            Id = sheets.Count + 1, StudentId = student.id, Giorno = DateTime.Now, tipoScheda = (string)quiz["tipoScheda"],
            luogo = form["Luogo"], tempo = (int)form.Long("Tempo"), maxErrori = course.maxErrori, TipoCorso = student.tipo_corso,
            quesiti = ids.Select(q => domande[q]).ToList(),
            risposte = ids.Select((q, i) => i < risposte.Count ? risposte[i] : "").ToList()
        };
        sheets.Add(sheet);
        return Done(true, JsonSerializer.Serialize(SavedSheet(sheet, sheet.tempo), Json));
    }

    /// <summary>
    /// A saved sheet, read-only and graded: esatte and errate hold 1-based question numbers.
    /// </summary>
    private static object SavedSheet(Sheet sheet, int tempo)
    {
        // Example: answers V, "", F against solutions V, F, V give esatte [1] and errate [2, 3],
        // since a blank answer counts as wrong.
        var numeri = Enumerable.Range(1, sheet.quesiti.Count).ToList();
        return new
        {
            QuizSchede_2010 = sheet.Id, readOnly = 1, abilitaSpiegazione = 1, sheet.tipoScheda, sheet.luogo, sheet.quesiti, sheet.risposte,
            soluzioni = sheet.quesiti.Select(q => q.Risposta),
            esatte = numeri.Where(n => sheet.quesiti[n - 1].Risposta == sheet.risposte[n - 1]),
            errate = numeri.Where(n => sheet.quesiti[n - 1].Risposta != sheet.risposte[n - 1]),
            sheet.Errori, tempo, sheet.maxErrori, sheet.TipoCorso, sheet.Giorno
        };
    }

    #endregion

    #region messages.php

    /// <summary>
    /// Works only on this student's messages, so no action can read or change another student's.
    /// </summary>
    private IResult Messages(Student student, Form form)
    {
        var mine = messages.Where(m => m.IdAllievo == student.id).ToList();
        switch (form["action"])
        {
            case "list":
                // Thread starters have IdMessaggio 0; newest first, with the higher Id first on
                // equal dates. Limit and page never go below 1: 7 starters, limit 3, page 3 skip 6
                // and return one, and pages is (7+2)/3 = 3.
                var roots = mine.Where(m => m.IdMessaggio == 0).OrderByDescending(m => m.DataInvio).ThenByDescending(m => m.Id).ToList();
                var limit = Math.Max(1, form.Long("limit"));
                var skip = (Math.Max(1, form.Long("page")) - 1) * limit;
                return Reply(new
                {
                    results = roots.Skip((int)Math.Min(skip, int.MaxValue)).Take((int)Math.Min(limit, int.MaxValue)),
                    total = roots.Count,
                    pages = (int)((roots.Count + limit - 1) / limit)
                });
            case "topic":
                // Replies newest first; loading a thread marks the school's messages in it read.
                var id = form.Long("Id");
                // Holds only the replies, not the starter itself; an unknown id gives an empty
                // thread and marks nothing.
                var thread = mine.Where(m => m.IdMessaggio == id).OrderByDescending(m => m.DataInvio).ThenByDescending(m => m.Id).ToList();
                mine.Where(m => m.Mittente == 1 && (m.Id == id || m.IdMessaggio == id)).ToList().ForEach(m => m.Letto = 1);
                return Reply(new { results = thread, total = thread.Count });
            case "unread":
                // Only the school's messages can be unread; the student's own are created with
                // Letto 1.
                var unread = mine.Where(m => m.Mittente == 1 && m.Letto == 0).ToList();
                return Reply(new { total = unread.Count, results = unread });
            case "set-read":
                // "Id" lists ids separated by commas, such as "3,5"; each gets the posted "Read"
                // value, which is 0 (unread) when missing.
                var ids = form["Id"].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToList();
                mine.Where(m => ids.Contains(m.Id)).ToList().ForEach(m => m.Letto = (int)form.Long("Read"));
                return Done(true, "");
            case "send":
                if (form["Testo"] == "")
                    return Done(false, "Il testo del messaggio è obbligatorio");
                var idMessaggio = form.Long("IdMessaggio");
                // A reply must point at one of the student's own thread starters; pointing at a
                // reply, or at a thread that does not exist, is refused.
                if (idMessaggio > 0 && !mine.Any(m => m.Id == idMessaggio && m.IdMessaggio == 0))
                    return Done(false, "La conversazione non esiste");
                var message = new Message
                {
                    Id = messages.Count + 1, IdAllievo = student.id, IdScuola = student.id_scuola, Mittente = 0, IdMessaggio = idMessaggio,
                    Letto = 1, Oggetto = form["Oggetto"], Messaggio = form["Testo"], DataInvio = DateTime.Now, UltimoAggiornamento = DateTime.Now
                };
                messages.Add(message);
                return Done(true, JsonSerializer.Serialize(message, Json));
        }
        return Results.NotFound();
    }

    #endregion
}

#region data

/// <summary>
/// The shape of the data file; courses is keyed by a student's tipo_corso.
/// </summary>
public class SchoolData
{
    public SchoolInfo school { get; set; }
    public List<Student> students { get; set; }
    public Dictionary<string, Course> courses { get; set; }
    public List<Lesson> lezioni { get; set; }
    public List<Message> messaggi { get; set; }
}

public class SchoolInfo
{
    public long id { get; set; }
    public string codice { get; set; }
    public string nome { get; set; }
}

public class Student
{
    public long id { get; set; }
    public long id_scuola { get; set; }
    public string nick { get; set; }
    public string password { get; set; }
    public string cod_scuola { get; set; }
    public string nome { get; set; }
    public string cognome { get; set; }
    public string email { get; set; }
    public string telefono { get; set; }
    public string tipo_corso { get; set; }
    public int tipoAllievo { get; set; }
}

public class Course
{
    /// <summary>
    /// Number of questions on a new sheet.
    /// </summary>
    public int domande { get; set; }
    /// <summary>
    /// Seconds allowed for a sheet.
    /// </summary>
    public int tempo { get; set; }
    /// <summary>
    /// Most errors that still pass.
    /// </summary>
    public int maxErrori { get; set; }
    public List<Topic> argomenti { get; set; }
}

public class Topic
{
    public long Argomento_ID { get; set; }
    public string Argomento { get; set; }
    public string Descrizione { get; set; }
    public List<Question> quesiti { get; set; }
}

public class Question
{
    public long Quesito_ID { get; set; }
    /// <summary>
    /// Filled in by the School constructor from the question's topic.
    /// </summary>
    public long Argomento_ID { get; set; }
    public string Quesito { get; set; }
    public string QueFrancese { get; set; }
    public string QueTedesco { get; set; }
    /// <summary>
    /// The right answer, "V" or "F".
    /// </summary>
    public string Risposta { get; set; }
    public string Figura { get; set; }
    public string FAudio { get; set; }
    /// <summary>
    /// CQC only: "2" persone, "3" merci.
    /// </summary>
    public string Categoria { get; set; }
}

public class Lesson
{
    public long Lezione_ID { get; set; }
    public List<long> quesiti { get; set; }
    public List<LessonPage> pagine { get; set; }
}

public class LessonPage
{
    public long Pagina_ID { get; set; }
    public string Testo { get; set; }
    public string UrlImage { get; set; }
    public List<LessonQuestion> Altri { get; set; }
}

public class LessonQuestion
{
    public string Quesito { get; set; }
    public string Audio { get; set; }
}

public class Sheet
{
    public long Id { get; set; }
    public long StudentId { get; set; }
    public DateTime Giorno { get; set; }
    public string tipoScheda { get; set; }
    public string luogo { get; set; }
    /// <summary>
    /// Minutes taken.
    /// </summary>
    public int tempo { get; set; }
    public int maxErrori { get; set; }
    public string TipoCorso { get; set; }
    public List<Question> quesiti { get; set; }
    public List<string> risposte { get; set; }
    /// <summary>
    /// Counted afresh on every read; an unanswered "" counts as an error, and risposte must be at
    /// least as long as quesiti.
    /// </summary>
    public int Errori => quesiti.Where((q, i) => q.Risposta != risposte[i]).Count();
}

public class Message
{
    public long Id { get; set; }
    public DateTime DataInvio { get; set; }
    public long IdAllievo { get; set; }
    public long IdScuola { get; set; }
    /// <summary>
    /// 0 the student, 1 the school.
    /// </summary>
    public int Mittente { get; set; }
    /// <summary>
    /// 0 for a thread's first message, otherwise the Id of that first message.
    /// </summary>
    public long IdMessaggio { get; set; }
    /// <summary>
    /// 0 unread, 1 read.
    /// </summary>
    public int Letto { get; set; }
    public string Oggetto { get; set; }
    public string Messaggio { get; set; }
    public DateTime UltimoAggiornamento { get; set; }
}

/// <summary>
/// Dates as the app writes and reads them: "yyyy-MM-dd HH:mm:ss".
/// </summary>
public class DateConverter : JsonConverter<DateTime>
{
    private const string Format = "yyyy-MM-dd HH:mm:ss";

    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Any other layout, such as ISO text with a "T", makes ParseExact throw; the result
        // carries no time zone.
        return DateTime.ParseExact(reader.GetString(), Format, CultureInfo.InvariantCulture);
    }

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
    {
        // The DateTime's Kind is dropped, so times go out as the server's local clock shows them.
        writer.WriteStringValue(value.ToString(Format, CultureInfo.InvariantCulture));
    }
}

#endregion
