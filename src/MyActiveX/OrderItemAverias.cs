/*
 * Packs a code, description, received and delivered count into one delimited string, and extracts
 * each field by its split index. Use the same delimiter to read a string as the one used to build
 * it.
 */
using System;

namespace MyActiveX
{
    public class OrderItemAverias
    {
        //Attributos
        private char[] delimitador = { '?' };
        //Constructor
        public OrderItemAverias(char delimit)
        {
            // Only the first character is used, both to split and to join.
            this.delimitador = new char[] { delimit };
        }

        //Metodos personalizados a los parametros

        //Retorna el codigo
        public string GetItemCodigo(string orderItem)
        {
            // Split keeps empty entries, so "|x|1|2" gives an empty code at index 0.
            string[] itemTemp = orderItem.Split(delimitador);
            return itemTemp[0];
        }

        //Retorna el descripcion
        public string GetItemDescripcion(string orderItem)
        {
            string[] itemTemp = orderItem.Split(delimitador);
            return itemTemp[1];
        }

        //Retorna el recibidas
        public string GetItemRecibidas(string orderItem)
        {
            string[] itemTemp = orderItem.Split(delimitador);
            return itemTemp[2];
        }

        //Retorna el entregadas
        public string GetItemEntregadas(string orderItem)
        {
            string[] itemTemp = orderItem.Split(delimitador);
            // This throws IndexOutOfRangeException when the string has fewer than three
            // delimiters.
            return itemTemp[3];
        }

        // Retorna el Item
        public string GenerateItem(string codigo, string descripcion, string recibidas, string entregadas)
        {
            // Counts are passed as strings and stored unchanged. For example, "7|Caja|3|2".
            return codigo + delimitador[0] + descripcion + delimitador[0] + recibidas + delimitador[0] + entregadas;
        }

    }

}
