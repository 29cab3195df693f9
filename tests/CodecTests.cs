/*
 * Pins the delimited record codecs: each one is built with a delimiter, and the tests expect
 * GenerateItem or GenerateTotal to join the fields with it and each getter to read one fixed
 * position back. The tests fix which getter reads which position. They also show that reading past
 * the last field, or reading with a different delimiter, throws IndexOutOfRangeException instead
 * of returning a default.
 */
using System;
using Xunit;

namespace MyActiveX.Tests
{
    /// <summary>The record codecs that the tickets rest on.</summary>
    public class CodecTests
    {
        [Fact]
        public void OrderItemReadsEachFieldByPositionWithItsOwnDelimiter()
        {
            var codec = new OrderItem('?');
            string item = codec.GenerateItem("2", "Pan", "6000", "3000", "0", "P01", "19");
            Assert.Equal("2?Pan?6000?3000?0?P01?19", item);
            Assert.Equal(new[] { "2", "Pan", "6000", "3000", "0", "P01", "19" },
                new[] { codec.GetItemCantidad(item), codec.GetItemName(item), codec.GetItemPrice(item), codec.GetItemVlrUni(item),
                        codec.GetItemVlrDes(item), codec.GetItemCod(item), codec.GetItemIva(item) });
            // The getters go purely by position: this record's third field, a date, comes back
            // from GetItemPrice, and its fourth comes back from GetItemVlrUni.
            string separado = codec.GenerateItemSeparados("1", "ABONO", "2026-12-01", "5000");
            Assert.Equal("2026-12-01", codec.GetItemPrice(separado));
            Assert.Equal("5000", codec.GetItemVlrUni(separado));
            // A three-field record has no unit value, and a record read with another delimiter is one field.
            Assert.Throws<IndexOutOfRangeException>(() => codec.GetItemVlrUni(codec.GenerateItem("2", "Pan", "6000")));
            // Split on '|', the '?'-joined record is a single field, so position 1 does not exist.
            Assert.Throws<IndexOutOfRangeException>(() => new OrderItem('|').GetItemName(item));
        }

        [Fact]
        public void DamageAndPaymentRecordsShareTheirFourPositions()
        {
            // One record is read by both codecs to show that positions 0 to 3 are the same slots
            // for damage and payment records.
            string item = new OrderItemAverias('?').GenerateItem("F-10", "Caja rota", "3", "1");
            var averias = new OrderItemAverias('?');
            var abono = new OrderItemAbono('?');
            Assert.Equal(new[] { "F-10", "Caja rota", "3", "1" },
                new[] { averias.GetItemCodigo(item), averias.GetItemDescripcion(item), averias.GetItemRecibidas(item), averias.GetItemEntregadas(item) });
            Assert.Equal(new[] { "F-10", "Caja rota", "3", "1" },
                new[] { abono.GetItemFactura(item), abono.GetItemDescripcion(item), abono.GetItemMovimiento(item), abono.GetItemValor(item) });
            Assert.Equal("abono", abono.GenerateItem("F-10", "abono", "3", "1").Split('?')[1]);
            Assert.Throws<IndexOutOfRangeException>(() => abono.GetItemValor("F-10?Caja?3"));
        }

        [Fact]
        public void OrderTotalKeepsAnEmptyNameAndNeedsItsDelimiter()
        {
            var codec = new OrderTotal('?');
            string total = codec.GenerateTotal("TOTAL", "8500");
            Assert.Equal("TOTAL", codec.GetTotalName(total));
            Assert.Equal("8500", codec.GetTotalCantidad(total));
            // "?500" splits into "" and "500", so an empty name is kept as an empty string and the
            // amount stays at position 1.
            Assert.Equal("", codec.GetTotalName("?500"));
            Assert.Equal("500", codec.GetTotalCantidad("?500"));
            Assert.Throws<IndexOutOfRangeException>(() => codec.GetTotalCantidad("TOTAL"));
        }
    }
}
