/*
 * Loads rows of the ReprotsInfoes table as ReportsInfo objects, keeping only those the given user
 * may see. Get keeps shared reports and those whose UserId matches the user. GetForAdmin matches
 * on UpdateUserID instead and adds shared reports only for super or system admins. Both accept an
 * existing context or a value used to build one.
 */
namespace AlveNia.SystemTables
{
	using CyleFen;
	using BelneVio;
	using AlveNia;
	using System.Linq;
	using System.Collections.Generic;

	public class ReportsInfoes : SysTableBaseOfBase<ReportsInfo>
	{
		#region Factory Methods

		public static ReportsInfoes Get( User user, object contextOrConnectionString = null)
		{
			ReportsInfoes res = new ReportsInfoes ();
			res.Entries = new List<ReportsInfo> ();
			TopContractsV01Entities ctx = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities (AlveNia.Utilities.getTestEnvName (contextOrConnectionString));
		
			// Only rows that pass the filter are read by ToList; each is wrapped with a null
			// second argument, while GetForAdmin passes the caller's context value.
			res.Entries.AddRange (ctx.ReprotsInfoes.Where (rt => rt.Shared == true || rt.UserId == user.ID).ToList ().
				Select (ctp => { return new ReportsInfo (ctp, null); }));
			return res;
		}

		#endregion

		#region Factory Methods

		public static ReportsInfoes GetForAdmin (User user, object contextOrConnectionString = null)
		{
			ReportsInfoes res = new ReportsInfoes ();
			res.Entries = new List<ReportsInfo> ();
			TopContractsV01Entities ctx = contextOrConnectionString is TopContractsV01Entities ? (TopContractsV01Entities)contextOrConnectionString : new TopContractsV01Entities (AlveNia.Utilities.getTestEnvName (contextOrConnectionString));
			// user is dereferenced here, so it must not be null; for a non-admin, reports shared
			// by others are left out.
			if (user.SuperAdmin || user.SysAdmin)
				res.Entries.AddRange (ctx.ReprotsInfoes.Where (x => x.UpdateUserID == user.ID || x.Shared == true).ToList ().
				Select (ctp => { return new ReportsInfo (ctp, contextOrConnectionString); }));
			else
				res.Entries.AddRange (ctx.ReprotsInfoes.Where (x => x.UpdateUserID == user.ID).ToList ().
				Select (ctp => { return new ReportsInfo (ctp, contextOrConnectionString); }));
			return res;
		}

		#endregion

	}
}
