using System;

namespace MyActiveX
{
  public class OrderItem
  {
    //Attributos
    private char[] delimitador = { '?'};
    //Constructor
    public OrderItem(char delimit)
    {
      // The constructor's delimiter replaces the default, so records must be read with the same
      // character they were written with.
      this.delimitador = new char[] { delimit };
    }

    //Metodos personalizados a los parametros
        //Retorna la Cantidad del Item
        public string GetItemCantidad(string orderItem)
        {
            // Fields are read by position: 0 quantity, 1 name, 2 price, 3 unit value, 4 discount,
            // 5 code, 6 IVA. A field holding the delimiter shifts every later index.
            string[] itemTemp = orderItem.Split(delimitador);
            return itemTemp[0];
        }

        //Retorna el Nombre del Item
        public string GetItemName(string orderItem)
        {
            string[] itemTemp = orderItem.Split(delimitador);
            return itemTemp[1];
        }

        //Retorna el Precio del Item
        public string GetItemPrice(string orderItem)
        {
            string[] itemTemp = orderItem.Split(delimitador);
            return itemTemp[2];
        }


        //Retorna el Valor Unitario del Item
        public string GetItemVlrUni(string orderItem)
        {
            string[] itemTemp = orderItem.Split(delimitador);
            // Records from the three-field GenerateItem have only indices 0 to 2, so this throws
            // IndexOutOfRangeException on them.
            return itemTemp[3];
        }

        //Retorna el Valor de Descuento del Item
        public string GetItemVlrDes(string orderItem)
        {
            string[] itemTemp = orderItem.Split(delimitador);
            return itemTemp[4];
        }

        //Retorna el Codigo del Item
        public string GetItemCod(string orderItem)
        {
            string[] itemTemp = orderItem.Split(delimitador);
            return itemTemp[5];
        }


         //Retorna el Iva del Item
        public string GetItemIva(string orderItem)
        {
            string[] itemTemp = orderItem.Split(delimitador);
            return itemTemp[6];
        }



        // Retorna el Item
        public string GenerateItem(string cantidad, string itemName, string price)
        {
            // With '|', ("2", "Pan", "3000") gives "2|Pan|3000". A null part joins as empty, so
            // its slot is kept.
            return cantidad + delimitador[0] + itemName + delimitador[0] + price;
        }

        // Retorna el Item
        public string GenerateItemSeparados(string num , string item, string fecha, string valor)
        {
            return num + delimitador[0] + item + delimitador[0] + fecha + delimitador[0] + valor;
        }

        //Retorna el Item
        public string GenerateItem(string cantidad, string itemName, string price, string vlrUni ,string vlrDes, string cod , string iva)
        {
            return cantidad + delimitador[0] + itemName + delimitador[0] + price + delimitador[0] + vlrUni + delimitador[0] + vlrDes + delimitador[0] + cod + delimitador[0] + iva;
        }

  }

}
