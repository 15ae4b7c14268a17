// Stand-in for the game's application server: the master tables and settings it ships in master.json. Each table is
// written there as a plain array and handed to the client as {"list":{"0":row,"1":row,…}}, the shape
// NetworkTaskAnalyser walks through .Values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Master
	{
		public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

		readonly JObject data;

		Master(JObject data) { this.data = data; }

		/// <summary>Loads master.json and merges in each master.*.json beside it (one a job: its tables and settings).</summary>
		public static Master Load(string path)
		{
			var data = JObject.Parse(File.ReadAllText(path));
			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			foreach (string part in Directory.GetFiles(dir, Path.GetFileNameWithoutExtension(path) + ".*.json").OrderBy(f => f))
				data.Merge(JObject.Parse(File.ReadAllText(part)));
			return new Master(data);
		}

		public JObject NewUser { get { return (JObject)data["new_user"]; } }
		public JArray Information { get { return (JArray)data["information"] ?? new JArray(); } }
		/// <summary>Seconds a stamina point takes to come back: the system parameter stamina_time, which the client counts with too.</summary>
		public int StaminaRecoverSeconds { get { return (int)Rows("systemparam").First(r => (string)r["id"] == "stamina_time")["param"]; } }
		/// <summary>A job's own setting from its master.*.json (a top-level key), or null.</summary>
		public JToken Setting(string key) { return data[key]; }

		/// <summary>Rows as the client reads a "list": an object keyed "0", "1", … in order.</summary>
		public static JObject List(IEnumerable<JToken> rows)
		{
			var list = new JObject();
			int i = 0;
			foreach (var row in rows) list[(i++).ToString()] = row;
			return new JObject { ["list"] = list };
		}

		public IEnumerable<JObject> Rows(string table)
		{
			var rows = data["tables"][table] as JArray;
			return rows == null ? Enumerable.Empty<JObject>() : rows.Cast<JObject>();
		}

		public JObject Row(string table, string key, int value)
		{
			return Rows(table).FirstOrDefault(r => (int?)r[key] == value);
		}

		/// <summary>The master_table block; timeflagparam also carries the server's clock.</summary>
		public JObject MasterTable(DateTime now)
		{
			var block = new JObject();
			foreach (var table in ((JObject)data["tables"]).Properties())
				block[table.Name] = List(Rows(table.Name));
			var timeflag = (JObject)block["timeflagparam"] ?? new JObject();
			timeflag["server_date"] = now.ToString(DateFormat);
			block["timeflagparam"] = timeflag;
			return block;
		}

		/// <summary>The servermasterver block: one version row per table; Startup posts these back.</summary>
		public JObject ServerMasterVer()
		{
			int ver = (int)data["master_version"];
			return List(((JObject)data["tables"]).Properties().Select(p => (JToken)new JObject { ["key"] = p.Name, ["ver"] = ver }));
		}

		/// <summary>The version_info block read by DataVersionInformation: client versions, resource version, now, master date.</summary>
		public JObject VersionInfo(DateTime now)
		{
			return new JObject
			{
				["c"] = (int)data["client_version"],
				["v"] = (int)data["client_version_new"],
				["r3"] = (int)data["resource_version"],
				["d"] = now.ToString(DateFormat),
				["m"] = (string)data["master_date"],
			};
		}
	}
}
