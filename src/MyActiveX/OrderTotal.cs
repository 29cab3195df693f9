using System;

namespace MyActiveX
{
  public class OrderTotal
  {
    //Attributos
    private char[] delimitador = { '?' };
    //Constructor
    public OrderTotal(char delimit)
    {
      this.delimitador = new char[] { delimit };
    }

    //Metodos personalizados a los parametros
    //Retorna el Total
    public string GetTotalName(string totalItem)
    {
      // Split keeps empty fields, so with '|' the record "|500" gives an empty name and the amount
      // 500.
      string[] totalTemp = totalItem.Split(delimitador);
      return totalTemp[0];
    }

    //Retorna la Cantidad del Total
    public string GetTotalCantidad(string totalItem)
    {
      string[] totalTemp = totalItem.Split(delimitador);
      // Throws IndexOutOfRangeException when the record has no delimiter.
      return totalTemp[1];
    }


    // Retorna el Total
    public string GenerateTotal(string totalName, string price)
    {
      return totalName + delimitador[0] + price;
    }
  }

}
