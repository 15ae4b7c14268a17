/*
 * A serializable version string and update flag, starting empty and false.
 */
using System;

namespace Mirabex
{
[System.Serializable]
public class DataInformationVersion
{
	public DataInformationVersion ()
	{
		this.is_update = false;
		this.ver = string.Empty;
	}

	public string ver
	{
		get;set;
	}

	public bool is_update
	{
		get;set;
	}
}
}
