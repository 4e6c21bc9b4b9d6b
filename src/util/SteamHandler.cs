/*
 * Exposes a static achievement and stat interface whose members all return fixed results. Every
 * flag and query reports false, stat lookups return -1, and the request, sync and shutdown methods
 * do nothing. SteamRequest is a separate record of one achievement or stat request, holding its
 * name, get flag, value and a status that Begin and End advance.
 */
using System;

namespace Pizzarian.util
{
	#region SteamHandler
	
	internal class SteamHandler
	{
		public static bool IsInitialized{get{return false;}}
		
		public static bool IsLoggedIn{get{return false;}}
		public static bool AreStatsReady{get{return false;}}
		public static bool CanWeSteam{get{return false;}}
		
		public static bool IsProcessing{get{return false;}}
		
		#region Main
		
		public static bool Initialize()
		{
			return false;
		}
		
		public static void ShutDown()
		{
			
		}
		
		#endregion	// Main
		#region Extra Steam Functions
		
		public static bool CheckAchievement(string name)
		{
			return false;
		}
		
		/// <summary>
		/// Returns -1 for any stat name.
		/// </summary>
		public static int CheckStat(string name)
		{
			return -1;
		}
		
		#endregion	// Extra Steam Functions
		#region Requests
		
		#region Uploading
		
		public static void RequestStatAssignment(string name,int val)
		{
			
		}
		static bool AssignStatValue(string name,int val)
		{
			return false;
		}
		public static void RequestAchievementAssignment(string name)
		{
			
		}
		static bool AssignAchievement(string name)
		{
			return false;
		}
		
		#endregion	// Uploading
		#region Downloading
		
		public static void RequestAchievementStatus(string name)
		{
			
		}
		static bool RetrieveAchievementStatus(string name)
		{
			return false;
		}
		public static void RequestStatValue(string name)
		{
			
		}
		static bool RetrieveStatValue(string name)
		{
			return false;
		}
		
		#endregion	// Downloading
		#region Deleting/Clearing
		
		public static bool RemoveAchievement(string name)
		{
			return false;
		}
		public static bool ClearAllStats()
		{
			return false;
		}
		
		#endregion	// Deleting/Clearing
		
		static bool GetAchievementStatus()
		{
			return false;
		}
		static int GetStatValue()
		{
			return -1;
		}
		public static void Synchronize()
		{
			
		}
		
		private static void TransmitName(string name)
		{
			
		}
		
		#endregion	// Requests
		#region Main Request Processing
		
		public static void CheckIfStatsAreReady()
		{
			
		}
		
		public static void ProcessRequests()
		{
			
		}
		
		#endregion	// Main Request Processing
	}
	internal class SteamRequest
	{
		public enum RequestType{Achievement,Stat}
		
		public enum RequestStatus{Ready,Waiting,Complete}
		
		RequestType type;
		/// <summary>
		/// Starts at Ready, the enum's zero value, because the constructor never assigns it. Begin
		/// moves it to Waiting and End moves it to Complete.
		/// </summary>
		RequestStatus status;
		
		bool get;
		
		string name;
		
		/// <summary>
		/// Zero at construction; after that, only the Value setter changes it.
		/// </summary>
		int val;
		
		public SteamRequest(RequestType t,bool g,string n)
		{
			type=t;
			get=g;
			name=n;
			val=0;
		}
		
		public RequestType Type{get{return type;}}
		public RequestStatus Status{get{return status;}}
		public string Name{get{return name;}}
		public bool Getting{get{return get;}}
		public int Value{get{return val;}set{val=value;}}
		
		public void Begin()
		{
			status=RequestStatus.Waiting;
		}
		public void End()
		{
			status=RequestStatus.Complete;
		}
	}
	
	#endregion	// SteamHandler
}
