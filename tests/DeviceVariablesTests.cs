/*
 * Checks DeviceVariables without a recorder. A project written to a temporary folder and read back
 * keeps every object and the links between them. Writing again into the same folder drops deleted
 * objects, and setters ignore text they cannot accept. Errors raised through the static
 * Constants_Enums.ErrorEvent during a test are collected, and the round trip requires that there
 * are none.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
			// The event is static, so Dispose removes the handler; otherwise a finished test
			// instance would keep collecting errors raised by later tests.
			Constants_Enums.ErrorEvent += OnError;
		}

		private void OnError( object sender, ErrorEventArgs e )
		{
			errors.Add( e.ErrorParcel );
		}

		public void Dispose()
		{
			Constants_Enums.ErrorEvent -= OnError;
			DeleteDirs( dirs );
		}

		// Все файлы папки проекта: относительный путь -> содержимое
		internal static Dictionary<string, string> Files( string dir )
		{
			Dictionary<string, string> files = new Dictionary<string, string>();
			// Keys drop the folder prefix, so files from two different folders compare equal when
			// their names and contents match.
			foreach( string f in Directory.GetFiles( dir, "*", SearchOption.AllDirectories ) )
				files[f.Substring( dir.Length )] = File.ReadAllText( f );
			return files;
		}

		[Fact]
		public void ProjectSavedAndLoadedGivesSameConfiguration()
		{
			// The setup reaches every kind of object and cross reference: a profile value on a
			// setpoint, event data that points at a setpoint, a report that points at a pen, a
			// relay channel with a formula, a user and the event object.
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
			// Two distinct temporary folders, both removed in Dispose.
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
			// Links come back as references to the loaded objects: the profile value's parent is
			// the same instance as the loaded profile.
			Assert.Same( loaded.Profile[0], ((ProfileValClass)ust2.ProfileValues[0]).ParentProfile );
			// The event's data item comes back named after the pen and its setpoint, joined by " |
			// ".
			Assert.Equal( "Температура | " + ust2.Name, ((DPenClass)((EventClass)loaded.Event[0]).Data[0]).Name );
			Assert.Same( pen2, ((ReportClass)loaded.Report[0]).Data[0] );
			Assert.Equal( "1234", ((Identify_User_class.UserClass)loaded.Users[0]).Password );
			// AddEventObject(1, 0) resolves to the first event, "Авария".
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
			// The pen is only removed from the list, so the second save into the same folder must
			// not leave the first pen's data behind for LoadProject to find.
			dev.Pen.RemoveAt( 0 );
			Assert.True( dev.SaveProject( dir, true ) );

			DeviceVariables loaded = new DeviceVariables();
			Assert.True( loaded.LoadProject( dir, false ) );
			Assert.Single( loaded.Pen );
			Assert.Equal( "Перо 2", ((PenClass)loaded.Pen[0]).Name );
		}

		[Fact]
		public void SetterKeepsOldValueOnBadText()
		{
			// Each bad value below is ignored and the earlier or default value stays: 256 does not
			// fit one IP byte and "10.0.5" has only three parts; wait time "0" and a word are both
			// rejected; port 70000 is above 65535; the MAC has five groups; 25 hours is longer
			// than a day; ScreenScroll.Length is one past the last index; screen 0 does not exist;
			// a blank name is refused.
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
}
