/*
 * Joins four text fields into one string with a single delimiter character, and reads them back by
 * position. GenerateItem builds the record, and each getter splits it and returns one index. The
 * reader's delimiter must match the writer's.
 */
using System;

namespace MyActiveX
{
  public class OrderItemAbono
  {
    //Attributos
    private char[] delimitador = { '?' };
    //Constructor
    public OrderItemAbono(char delimit)
    {
      // Replaces the default '?' delimiter with the caller's character.
      this.delimitador = new char[] { delimit };
    }

    //Metodos personalizados a los parametros

    //Retorna la factura
    public string GetItemFactura(string orderItem)
    {
      // If a field contains the delimiter, the split yields extra parts and the later indexes
      // shift.
      string[] itemTemp = orderItem.Split(delimitador);
      return itemTemp[0];
    }

    //Retorna el descripcion
    public string GetItemDescripcion(string orderItem)
    {
      string[] itemTemp = orderItem.Split(delimitador);
      return itemTemp[1];
    }

    //Retorna el movimiento
    public string GetItemMovimiento(string orderItem)
    {
      string[] itemTemp = orderItem.Split(delimitador);
      return itemTemp[2];
    }

    //Retorna el valor
    public string GetItemValor(string orderItem)
    {
      string[] itemTemp = orderItem.Split(delimitador);
      // A record with fewer than four parts throws IndexOutOfRangeException here.
      return itemTemp[3];
    }

    // Retorna el Item
    public string GenerateItem(string factura, string descripcion, string Movimiento, string valor)
    {
      // With '|', GenerateItem("F1","Pago","C","100") gives "F1|Pago|C|100", and GetItemValor then
      // returns "100".
      return factura + delimitador[0] + descripcion + delimitador[0] + Movimiento + delimitador[0] + valor;
    }

  }

}
