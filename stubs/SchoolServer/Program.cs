// Stand-in for the school's web service, which can't be had here: start it with --urls (and
// --data for another data file) and point the app at it with SIMPLEQUIZ_API_ROOT.
SchoolServer.Create(args).Run();
