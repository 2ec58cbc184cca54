using System;
using KGnEjplaBD;

namespace Example
{
	/// <summary>
	/// Plays the desktop client's part: connects, logs in and asks the server for its date and
	/// provider names.
	/// </summary>
	static class Example
	{
		static void Main(string[] args)
		{
			if (args.Length < 4)
			{
				Console.WriteLine("usage: Example.exe HOST PORT USER PASSWORD");
				return;
			}
			using (var kgnEjpla = new KGnEjpla())
			{
				kgnEjpla.Set_Appserver(args[0], args[1]);
				object dataOut;
				string txtError;
				int retorno = kgnEjpla.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out txtError);
				Console.WriteLine("ProgramLogin: " + retorno + " " + txtError);
				if (retorno == 0 && string.IsNullOrEmpty(txtError))
				{
					Console.WriteLine("BuscarFechaServidor: " + kgnEjpla.BuscarFechaServidor());
					Console.WriteLine("AS_GetProviderNames: " + kgnEjpla.AS_GetProviderNames());
				}
			}
		}
	}
}
