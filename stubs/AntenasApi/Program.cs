// Stand-in for the app's web API: run on 127.0.0.1 (see stubs/start).
AntenasApi.ApiAntenas.Crear(args).Run();
