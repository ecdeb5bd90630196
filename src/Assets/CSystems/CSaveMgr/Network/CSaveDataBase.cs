/*
 * Empty base type that the type parameter of CNetworkSave must derive from.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

public class CSaveDataBase{
    public CSaveDataBase(){
    }
}
