using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using SELVETIX.Variables;

namespace SELVETIX.Tests
{
	// Запускает имитатор регистратора (stubs/recorder.py) на своём порту и останавливает его
	// по Dispose. Программе порт нужен с загруженной stubs/ptyfix.c (LD_PRELOAD).
	public class RecorderFixture : IDisposable
	{
		public const int Address = 1;
		public readonly string PortName = "/dev/ttyUSB7";
		private readonly Process recorder;

		public RecorderFixture()
		{
			recorder = Process.Start( new ProcessStartInfo( "python3",
				"stubs/recorder.py --port " + PortName + " --address " + Address )
				{ WorkingDirectory = RepoRoot(), UseShellExecute = false, RedirectStandardOutput = true } );
			// имитатор пишет "ready <порт>", когда ссылка создана
			string line = recorder.StandardOutput.ReadLine();
			if( (line == null) || !line.StartsWith( "ready" ) )
				throw new InvalidOperationException( "Имитатор регистратора не создал " + PortName );
		}

		// Номер PortName в Constants_Enums.ComPort (то, что программа хранит в Device.ComId).
		// ComPort читается при первом обращении к Constants_Enums: если это было до запуска
		// имитатора, список перечитывается.
		public int ComId
		{
			get
			{
				if( Array.IndexOf( Constants_Enums.ComPort, PortName ) < 0 )
					Constants_Enums.ComPort = SerialPort.GetPortNames();
				return Array.IndexOf( Constants_Enums.ComPort, PortName );
			}
		}

		// Папка с SELVETIX.csproj выше папки сборки тестов
		public static string RepoRoot()
		{
			DirectoryInfo dir = new DirectoryInfo( AppDomain.CurrentDomain.BaseDirectory );
			while( !File.Exists( Path.Combine( dir.FullName, "SELVETIX.csproj" ) ) )
				dir = dir.Parent;
			return dir.FullName;
		}

		public void Dispose()
		{
			// по SIGTERM имитатор сам удаляет свою ссылку
			Process.Start( "kill", "-TERM " + recorder.Id ).WaitForExit();
			if( !recorder.WaitForExit( 5000 ) )
				recorder.Kill();
		}
	}
}
