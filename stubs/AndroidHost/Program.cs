// Stand-in for the Android phone: reads one command a line and prints the screen once the app settles.
using System;
using AndroidHost;

var anfitrion = new Anfitrion(Opciones.Leer(args));
anfitrion.Iniciar();
anfitrion.Pantalla();
string linea;
while ((linea = Console.ReadLine()) != null)
{
    try
    {
        if (!anfitrion.Ejecutar(linea)) break;
        anfitrion.Pantalla();
    }
    catch (Exception e)
    {
        Console.WriteLine($"error: {e.Message}");
    }
}
anfitrion.Dispose();
