/*
 * A three-way setting where Default (value 0) is distinct from an explicit Yes or No.
 */
using UnityEngine;

public enum UseUnifiedShaderEnum
{
	Default,
	Yes,
	No
};
