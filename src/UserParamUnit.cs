/// <summary>
/// One level's row, found through UserParam.get by matching Level.
/// </summary>
public class UserParamUnit
{
    public UserParamUnit()
    {
    }
    public int Level { get; set; }
    public int Exp { get; set; }
    public int ExpTotal { get; set; }
    public int Stamina { get; set; }
    public int Friend { get; set; }
}
