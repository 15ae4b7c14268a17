/// <summary>
/// Camera kinds numbered 0 to 5, with Main as zero and Tanka last.
/// </summary>
public enum CameraType
{	
	Main	= 0,
	Menchi	= 1,
	Special	= 2,
	Fire	= 3,
	Win		= 4,
	Tanka	= 5,
}
