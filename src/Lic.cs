/*
 * Enforces a time-limited trial. The first check stores the current tick count as a string under a
 * per-component key below HKLM\Software\PribeVex. Every later check reads that value back and
 * throws once more than the allowed number of whole days have passed. CheckLic tests for the
 * value, creates it if absent and only then reads it, so the read always finds a value.
 */
using System;
using Microsoft.Win32;

namespace PribeVex.Web
{
	internal class Lic
	{
	  static string sLicComponent="WebPageInfo";
	  static int iLicExpiredDays=15;

	  public static void CheckLic()
	  {
		if(!IsComponentInRegistry(sLicComponent))
		{
		  CreateComponentInRegistry(sLicComponent);	
		}

		DateTime dtCheckLicValue=new DateTime(GetComponentLicValue(sLicComponent));

		// Ticks are 100-nanosecond units, so dividing by 10,000,000, 60, 60 and 24 gives whole
		// elapsed days; integer division truncates, so with a limit of 15 the exception starts on
		// day 16.
		if(((DateTime.Now.Ticks-dtCheckLicValue.Ticks)/10000000/60/60/24)>iLicExpiredDays)
		{
		  throw(new Exception("Your license for "+sLicComponent+" component expired. Please contact PribeVex and buy non trial version."));
		}
	  }

	  private static bool IsComponentInRegistry(string sName)
	  {
	    RegistryKey rk1=Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("PribeVex");
		if(rk1==null)
		{
		  return(false);
		}

		rk1=rk1.OpenSubKey(sName);
		if(rk1==null)
		{
		  return(false);
		}

		if(rk1.GetValue("CKV")==null)
		{
		  return(false);
		}

		return(true);
	  }

	  private static void CreateComponentInRegistry(string sName)
	  {
	    RegistryKey rk1=Registry.LocalMachine.OpenSubKey("Software",true).OpenSubKey("PribeVex",true);  
		if(rk1==null)
		{
			rk1=Registry.LocalMachine.OpenSubKey("Software",true);  
			rk1=rk1.CreateSubKey("PribeVex");
		}

		rk1=rk1.OpenSubKey(sName,true);  
		if(rk1==null)
		{
			rk1=Registry.LocalMachine.OpenSubKey("Software",true).OpenSubKey("PribeVex",true);  
			rk1=rk1.CreateSubKey(sName);
		}

		rk1.SetValue("CKV",DateTime.Now.Ticks.ToString());
	  }

	  private static long GetComponentLicValue(string sName)
	  {
		RegistryKey rk1=Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("PribeVex").OpenSubKey(sName);
		
		return(Int64.Parse((string) rk1.GetValue("CKV")));
	  }
	}
}
