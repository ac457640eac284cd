using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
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
			string root = RepoRoot();
			// Ссылка от прежнего, убитого запуска указывала бы не туда
			File.Delete( PortName );
			recorder = Process.Start( new ProcessStartInfo( "python3",
				"stubs/recorder.py --port " + PortName + " --address " + Address )
				{ WorkingDirectory = root, UseShellExecute = false } );
			for( int i = 0; !File.Exists( PortName ); i++ )
			{
				if( recorder.HasExited || (i > 100) )
					throw new InvalidOperationException( "Имитатор регистратора не создал " + PortName );
				Thread.Sleep( 100 );
			}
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
			if( !recorder.HasExited )
			{
				recorder.Kill();
				recorder.WaitForExit();
			}
			File.Delete( PortName );
		}
	}
}
