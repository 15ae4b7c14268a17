/*
 * Holds an array of information entries and a page maximum; a new instance has no entries and one
 * page.
 */
using System;


namespace Mirabex
{
[System.Serializable]
public class DataInformation {

    public DataInformation()
    {
        DataList = null;
        PageMax = 1;
    }

    public DataInformationUnit[] DataList
    {
        get;
        set;
    }

    public int PageMax
    {
        get;
        set;
    }
}
}
