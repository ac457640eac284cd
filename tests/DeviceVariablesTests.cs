using System;
using System.Collections.Generic;
using System.IO;
using MenuVALMETRA;
using SELVETIX.Variables;
using Xunit;
using static SELVETIX.Tests.MenuDriver;

namespace SELVETIX.Tests
{
	// Конфигурация прибора: папка проекта, настройки программы, проверка ввода
	public class DeviceVariablesTests : IDisposable
	{
		private readonly List<string> dirs = new List<string>();
		private readonly List<string> errors = new List<string>();

		public DeviceVariablesTests()
		{
			Constants_Enums.ErrorEvent += OnError;
		}

		private void OnError( object sender, ErrorEventArgs e )
		{
			errors.Add( e.ErrorParcel );
		}

		public void Dispose()
		{
			Constants_Enums.ErrorEvent -= OnError;
			foreach( string d in dirs )
				if( Directory.Exists( d ) )
					Directory.Delete( d, true );
		}

		// Все файлы папки проекта: относительный путь -> содержимое
		internal static Dictionary<string, string> Files( string dir )
		{
			Dictionary<string, string> files = new Dictionary<string, string>();
			foreach( string f in Directory.GetFiles( dir, "*", SearchOption.AllDirectories ) )
				files[f.Substring( dir.Length )] = File.ReadAllText( f );
			return files;
		}

		[Fact]
		public void ProjectSavedAndLoadedGivesSameConfiguration()
		{
			DeviceVariables dev = new DeviceVariables();
			dev.Set_DeviceName( "Котельная" );
			dev.Set_onTime( new TimeSpan( 7, 30, 0 ) );
			dev.Set_IPaddress( "10.0.0.5" );
			dev.AddProfile( "Зима" );
			PeriferalsClass board = dev.AddPeriferal( "Плата 1" );
			board.AddChannal( "0" );
			board.AddChannal( "2" );
			((PeriferalsClass.Channal_class)board.Channal[0]).Set_DiapMax( "250" );
			PenClass pen = dev.AddPen( "Температура" );
			pen.Set_Calc( "D1*2" );
			pen.AddData( 0, 0 );
			pen.AddUst( "" );
			pen.AddTrend( "" );
			PenClass.UstClass ust = (PenClass.UstClass)pen.Ust[0];
			ust.Set_Value( "95.5" );
			((ProfileValClass)ust.ProfileValues[0]).Setstr_Value( "70" );
			((PenClass.TrendClass)pen.Trend[0]).Set_TimeTrend( "60" );
			EventClass ev = dev.AddEvent( "Авария" );
			ev.AddData( 0, 2 );
			PeriferalsClass.Channal_class relay = (PeriferalsClass.Channal_class)board.Channal[1];
			relay.Set_Calc( "D1" );
			relay.AddData( 1, 0 );
			ReportClass rep = dev.AddReport( "Смена" );
			rep.AddData( 0, 0 );
			ScreenClass scr = dev.AddScreen( "Обзор" );
			scr.AddPen( 0, 0 );
			scr.Set_Type( (byte)Screen_Type.Table );
			dev.Users.Add( new Identify_User_class.UserClass( dev, "Оператор", "1234" ) );
			dev.AddEventObject( 1, 0 );
			string first = TempDir( dirs ), second = TempDir( dirs );

			Assert.True( dev.SaveProject( first, true ) );
			DeviceVariables loaded = new DeviceVariables();
			Assert.True( loaded.LoadProject( first, false ) );

			Assert.Equal( "Котельная", loaded.Name );
			Assert.Equal( "07:30:00", loaded.Get_stronTime() );
			PenClass pen2 = (PenClass)loaded.Pen[0];
			PenClass.UstClass ust2 = (PenClass.UstClass)pen2.Ust[0];
			Assert.Equal( 95.5, ust2.Value );
			Assert.Equal( 70, ((ProfileValClass)ust2.ProfileValues[0]).Value );
			Assert.Same( loaded.Profile[0], ((ProfileValClass)ust2.ProfileValues[0]).ParentProfile );
			Assert.Equal( "Температура | " + ust2.Name, ((DPenClass)((EventClass)loaded.Event[0]).Data[0]).Name );
			Assert.Same( pen2, ((ReportClass)loaded.Report[0]).Data[0] );
			Assert.Equal( "1234", ((Identify_User_class.UserClass)loaded.Users[0]).Password );
			Assert.Equal( "Авария", loaded.Get_strEventObject() );
			// записанное заново совпадает с первым проектом файл в файл
			Assert.True( loaded.SaveProject( second, true ) );
			Assert.Equal( Files( first ), Files( second ) );
			Assert.Empty( errors );
		}

		[Fact]
		public void ProjectSavedAgainDropsDeletedObjects()
		{
			DeviceVariables dev = new DeviceVariables();
			dev.AddPen( "Перо 1" );
			dev.AddPen( "Перо 2" );
			string dir = TempDir( dirs );
			Assert.True( dev.SaveProject( dir, true ) );
			dev.Pen.RemoveAt( 0 );
			Assert.True( dev.SaveProject( dir, true ) );

			DeviceVariables loaded = new DeviceVariables();
			Assert.True( loaded.LoadProject( dir, false ) );
			Assert.Single( loaded.Pen );
			Assert.Equal( "Перо 2", ((PenClass)loaded.Pen[0]).Name );
		}

		[Fact]
		public void FolderWithoutProjectIsNotLoaded()
		{
			DeviceVariables dev = new DeviceVariables();
			dev.AddPen( "Перо 1" );
			string dir = TempDir( dirs );
			Directory.CreateDirectory( dir );

			Assert.False( dev.LoadProject( dir, false ) );
			Assert.Single( dev.Pen );
			Assert.Single( errors );
		}

		[Fact]
		public void ProgramSettingsAreKeptBesideTheProgram()
		{
			DeviceVariables dev = new DeviceVariables();
			string file = dev.ProgrammDir + "\\Settings.selvetix";
			MenuStyleClass style = new MenuStyleClass();
			style.BorderWidth = 5;
			style.ItemFont = new DrawingVALMETRA.FontVALMETRA( "GenericSansSerif", 12, System.Drawing.FontStyle.Italic );
			dev.ProjectsDir = "/tmp/projects";
			dev.PrjName = "/tmp/projects/boiler";
			dev.LoadLastProject = true;
			dev.DevAddress = 9;
			try
			{
				Assert.True( dev.SaveSettings( style ) );
				DeviceVariables next = new DeviceVariables();
				MenuStyleClass style2 = new MenuStyleClass();
				Assert.True( next.LoadSettings( style2 ) );

				Assert.Equal( "/tmp/projects", next.ProjectsDir );
				Assert.Equal( "/tmp/projects/boiler", next.PrjName );
				Assert.True( next.LoadLastProject );
				Assert.Equal( 5, style2.BorderWidth );
				Assert.Equal( 12, style2.ItemFont.Size );
				Assert.Equal( System.Drawing.FontStyle.Italic, style2.ItemFont.Style );
				// настройки связи берутся только с LoadLastDevSettings
				Assert.Equal( 1, next.DevAddress );
			}
			finally
			{
				File.Delete( file );
			}
		}

		[Fact]
		public void SetterKeepsOldValueOnBadText()
		{
			DeviceVariables dev = new DeviceVariables();
			dev.Set_IPaddress( "10.0.0.5" );
			dev.Set_IPaddress( "10.0.0.256" );
			dev.Set_IPaddress( "10.0.5" );
			dev.Set_WaitTime( "0" );
			dev.Set_WaitTime( "пять" );
			dev.Set_TCPort( "70000" );
			dev.Set_MACaddress( "00-1A-2B-3C-4D" );
			dev.Set_DevAddr( "300" );
			dev.Set_onTime( TimeSpan.FromHours( 25 ) );
			dev.Set_ScreenScroll( (byte)Constants_Enums.ScreenScroll.Length );
			dev.Set_StartScreen( 0 );
			dev.Set_DeviceName( "   " );

			Assert.Equal( "10.0.0.5", dev.Get_IPaddress() );
			Assert.Equal( "10", dev.Get_strWaitTime() );
			Assert.Equal( "502", dev.Getstr_TCPort() );
			Assert.Equal( "00-00-00-00-00-00", dev.Get_MACaddress() );
			Assert.Equal( "1", dev.Get_DevAddr() );
			Assert.Equal( "08:00:00", dev.Get_stronTime() );
			Assert.Equal( Constants_Enums.ScreenScroll[0], dev.Getstr_ScreenScroll() );
			Assert.Equal( "", dev.Getstr_StartScreen() );
			Assert.Equal( "Регистратор", dev.Get_Name() );
		}
	}

	// Конфигурация прибора через имитатор регистратора
	public class DeviceVariablesCOMTests : IClassFixture<RecorderFixture>, IDisposable
	{
		private readonly RecorderFixture rec;
		private readonly List<string> dirs = new List<string>();

		public DeviceVariablesCOMTests( RecorderFixture rec )
		{
			this.rec = rec;
		}

		public void Dispose()
		{
			foreach( string d in dirs )
				if( Directory.Exists( d ) )
					Directory.Delete( d, true );
		}

		private DeviceVariables Device()
		{
			DeviceVariables dev = new DeviceVariables();
			dev.ComId = rec.ComId;
			dev.OutCOM_BaudRate = 7;
			dev.DevAddress = RecorderFixture.Address;
			return dev;
		}

		[Fact]
		public void SavedToRecorderIsReadBack()
		{
			DeviceVariables dev = Device();
			// имитатор хранит небольшую конфигурацию (stubs/recorder.dat) и отдаёт её целиком
			Assert.Equal( 0, dev.LoadCOMProject() );
			Assert.Equal( new[] { 3, 3, 2, 2, 2, 1 }, new[] { dev.Periferals.Count, dev.Pen.Count, dev.Event.Count, dev.Screen.Count, dev.Users.Count, dev.Report.Count } );
			Assert.Equal( "Перегрев", ((PenClass.UstClass)((PenClass)dev.Pen[0]).Ust[0]).Name );

			dev.Set_DeviceName( "Котельная 2" );
			dev.Set_WaitTime( "20" );
			dev.Set_IPaddress( "10.0.0.7" );
			((PeriferalsClass.Channal_class)((PeriferalsClass)dev.Periferals[0]).Channal[1]).Set_DiapMax( "250" );
			((PenClass.UstClass)((PenClass)dev.Pen[0]).Ust[1]).Set_Value( "42.5" );
			((PenClass.TrendClass)((PenClass)dev.Pen[0]).Trend[0]).Set_TimeTrend( "90" );
			((EventClass)dev.Event[1]).Set_Name( "Насос работает" );
			((ScreenClass)dev.Screen[1]).Set_Type( (byte)Screen_Type.Histogram );
			((Identify_User_class.UserClass)dev.Users[1]).Setstr_Pass( "2222" );
			((ReportClass)dev.Report[0]).Set_Razm( "м3/ч" );
			dev.Set_StartScreen( 1 );
			Assert.Equal( 0, dev.SaveCOMProject() );

			DeviceVariables back = Device();
			Assert.Equal( 0, back.LoadCOMProject() );
			string a = TempDir( dirs ), b = TempDir( dirs );
			Assert.True( dev.SaveProject( a, true ) );
			Assert.True( back.SaveProject( b, true ) );
			Assert.Equal( DeviceVariablesTests.Files( a ), DeviceVariablesTests.Files( b ) );
		}

		[Fact]
		public void LinkTestSetsMode()
		{
			DeviceVariables dev = Device();
			Assert.True( dev.TestConection() );
			Assert.Equal( (byte)Device_MODE.Right, dev.MODE );
			Assert.Equal( Constants_Enums.SELVETIX_46, dev.Type );
			Assert.Equal( "460123", dev.Get_ZavNumber() );

			// прибор с другим адресом на линии не отвечает
			dev.oCOM.Close();
			dev.DevAddress = RecorderFixture.Address + 1;
			Assert.False( dev.TestConection() );
			Assert.Equal( (byte)Device_MODE.NoLink, dev.MODE );
			Assert.True( dev.oCOM.stop );
		}
	}
}
