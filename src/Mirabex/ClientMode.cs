/*
 * Service stages from open beta to the second update, numbered 0 to 3.
 */
using UnityEngine;

namespace Mirabex
{
	public enum ClientMode
	{
		OpenBeta	,
		ServiceIn	,
		FirstUpdate	,//最初のアップデート
		SecondUpdate,//二回目のアップデート
		
	}

}
