/// 値の種別
public enum SsInheritanceType {
	Parent = 0,	/// 親の親の影響を受ける
	Self,		/// 親の影響を受けない（色統合はあり）
	/// <summary>
	/// Num is 2, the count of inheritance types.
	/// </summary>
	Num,
};
