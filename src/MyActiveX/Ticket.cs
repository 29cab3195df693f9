/*
 * Builds receipts and paged reports as fixed-width text, or as a PDF table, and sends them to the
 * Windows default printer. Callers fill the header, sub-header, item, total and footer lists
 * through the Add methods and then call one Print method. Each raw Print method opens a
 * timestamped temp file, and its matching preparar method chooses a layout from formatoImp, writes
 * lines through the Draw methods, closes the writer and passes the file to RawPrinterHelper.
 * Layout 1 is a 39-column receipt. The wide layouts use 133 columns and split items into pages of
 * 12, and the draw methods share the page buffer, page counters and scratch line through fields.
 * The PDF path turns each header line into an iTextSharp table cell, then either prints the file
 * through Spire.Pdf or returns it as Base64. Other members check printer names, convert images,
 * report OS bitness, show message boxes and wrap ClsHuellaDigital calls in prefixed result
 * strings.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Collections.Generic;
using JalnotecFingerFull;
using Spire.Pdf;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Image = System.Drawing.Image;
using Font = iTextSharp.text.Font;
using Rectangle = iTextSharp.text.Rectangle;
using PdfDocument = Spire.Pdf.PdfDocument;
namespace MyActiveX
{  
	/// <summary>
	/// An instance keeps its lists and counters between calls. The narrow layouts never empty the
	/// lists, while the wide layouts replace several of them with new empty lists as they draw, so
	/// a second print on the same object can see different content.
	/// </summary>
	public class Ticket
	{
	   /// <summary>
	   /// Each Add method appends one string, and the draw methods read the strings back in
	   /// insertion order. headerLines also carries the '¥'-separated cell specs for the PDF layout
	   /// and the text written by the PrintComandoCajon paths.
	   /// </summary>
	   private System.Collections.ArrayList headerLines =new System.Collections.ArrayList();
	   private System.Collections.ArrayList subHeaderLines = new System.Collections.ArrayList();
	   /// <summary>
	   /// items holds entries built by OrderItem or OrderItemAverias, depending on the AddItem
	   /// overload. Each layout's draw method parses the entries with its own item class, so an
	   /// entry must come from the overload that matches the print method called later.
	   /// </summary>
	   private System.Collections.ArrayList items = new System.Collections.ArrayList();
	   /// <summary>
	   /// itemsSeparado is read only by DrawItemsSeparado, which runs after the regular items in
	   /// the layout-1 separated receipt.
	   /// </summary>
	   private System.Collections.ArrayList itemsSeparado = new System.Collections.ArrayList();
	   private System.Collections.ArrayList totales = new System.Collections.ArrayList();
       private System.Collections.ArrayList footerLines = new System.Collections.ArrayList();
	   private Image headerImage = null;
	   /// <summary>
	   /// swTicket writes the current temp text file. It is created in AbrirFileImpresion and
	   /// closed by the preparar methods before RawPrinterHelper reads the file, so the text draw
	   /// methods work only between those two points.
	   /// </summary>
	   private StreamWriter swTicket = null;
       /// <summary>
       /// rutaDirtmp holds the full path of the last temp file created, text or PDF. The raw
       /// senders, the Spire loader and the Base64 reader all read it after the draw step has set
       /// it.
       /// </summary>
       private string rutaDirtmp = "";
	   /// <summary>
	   /// Only the narrow draw methods and DrawEspacio increment count. DrawHeader and
	   /// DrawPruebaPOS compare it to decide which lines to centre, and YPosition multiplies it by
	   /// the font height. Nothing in the class sets it back to zero.
	   /// </summary>
	   private int count = 0; 
	   /// <summary>
	   /// maxChar is the narrow receipt width used for dotted lines and for cropping headers,
	   /// sub-headers and footers. The item and total rows are built from fixed widths (24+4+11 and
	   /// 27+12), which add up to 39 only while maxChar keeps its default.
	   /// </summary>
	   private int maxChar = 39;
	   private int maxCharDescription = 24;
	   /// <summary>
	   /// maxCharMc is the wide-layout width for dotted lines, header cropping and footer padding.
	   /// The three description widths below set the text column of each wide report (67 for
	   /// invoices, 97 for the other two), and a space follows each column.
	   /// </summary>
	   private int maxCharMc = 133; 
	   private int maxCharDescriptionMc = 67; 
	   private int maxCharDescriptionAveriasMc =97;
	   private int maxCharDescriptionAbonoMc = 97;
	   /// <summary>
	   /// DrawImage sets imageHeight, and YPosition adds it to every result, so lines placed after
	   /// the logo start below it.
	   /// </summary>
	   private int imageHeight = 0;
	   private float leftMargin = 0 ;
	   private float topMargin = 3;
	   private string fontName = "Draft12";
	   private int fontSize = 8;
	   private System.Drawing.Font printFont = null;
	   private SolidBrush myBrush = new SolidBrush(Color.Black);
	   /// <summary>
	   /// Only pr_PrintPage assigns gfx; DrawImage draws on it and YPosition measures the font with
	   /// it.
	   /// </summary>
	   private Graphics gfx = null;
       /// <summary>
       /// line is a scratch field shared by every draw method. DrawItemsSeparado writes its value
       /// once before assigning it, so that write prints whatever the previous draw method left
       /// there.
       /// </summary>
       private string line = null;
       /// <summary>
       /// The PDF page is anchoTicketPDF by altoTicketPDF points with no margins. The table fills
       /// porcAnchoPDF percent of that width, split into cantColumnasPDF equal columns.
       /// </summary>
       private float anchoTicketPDF = 226f;
       private float altoTicketPDF = 840f;
       private int cantColumnasPDF = 16;
       private int porcAnchoPDF = 90;
       /// <summary>
       /// cantCaracteresPDF chooses only the PDF font size in fuenteImpresionPDF; with the default
       /// 47 the text is 7.5-point Helvetica.
       /// </summary>
       private int cantCaracteresPDF = 47;
       /// <summary>
       /// listaItems and nItemsPag hold the current page of a wide report. The item loops append
       /// formatted rows, and the imprimir methods print them and reset both after each page.
       /// </summary>
       private List<string> listaItems = new List<string>();
       /// <summary>
       /// numPaginas is the page count for the current wide report, the item count divided by 12
       /// and rounded up. pasaPagina is the page number the footer methods print, and it is set to
       /// 0 at the start of each report.
       /// </summary>
       private int numPaginas = 0;
       private int pasaPagina = 0;
       private int nItemsPag = 0;
       public Ticket()
	   {
 	   }       
 
	   /// <summary>
	   /// Only DrawImage draws HeaderImage, on the Graphics that pr_PrintPage stores. The setter
	   /// keeps the reference it is given and does not copy the image.
	   /// </summary>
	   public Image HeaderImage
	   {
		   get{return headerImage;}
		   set{if(headerImage!=value) headerImage = value;}
	   }

       /// <summary>
       /// Changing MaxChar also moves the centring in DrawHeader and DrawFooter: a line of length L
       /// gets (MaxChar - L) / 2 leading spaces.
       /// </summary>
       public int MaxChar
       {
           get { return maxChar; }
           set { if (value != maxChar) maxChar = value; }
       }

       /// <summary>
       /// MaxCharDescription sets where DrawItems crops a name, but short names are still padded to
       /// 24 characters. Any other value therefore changes the row width for names whose length
       /// falls between the two numbers.
       /// </summary>
       public int MaxCharDescription
       {
           get { return maxCharDescription; }
           set { if (value != maxCharDescription) maxCharDescription = value; }
       }

	   public int FontSize
	   {
		   get{return fontSize;}
           set { if (value != fontSize) fontSize = value; }
	   }
 
	   public string FontName
	   {
		   get{return fontName;}
           set { if (value != fontName) fontName = value; }
	   }

	   /// <summary>
	   /// Header lines are stored as given. Cropping, centring or '¥' splitting happens only when a
	   /// layout draws them.
	   /// </summary>
	   public void AddHeaderLine(string line)
	   {
		   headerLines.Add(line);
	   }

	   public void AddSubHeaderLine(string line)
	   {
  		   subHeaderLines.Add(line);
	   }

	   /// <summary>
	   /// The '?' passed to OrderItem here matches the OrderItem that DrawItems and DrawItemsMc use
	   /// to read the entry back. GenerateItem builds the stored string from the three values.
	   /// </summary>
	   public void AddItem(string cantidad,string item,string price)
	   {
 	 	   OrderItem oi = new OrderItem('?');
		   items.Add(oi.GenerateItem(cantidad,item,price));
	   }

       /// <summary>
       /// DrawItemsSeparado reads these entries with GetItemCantidad for the number, GetItemPrice
       /// for the date and GetItemVlrUni for the value.
       /// </summary>
       public void AddItemSeparado(string num, string item, string fecha, string valor)
       {
           OrderItem oi = new OrderItem('?');
           itemsSeparado.Add(oi.GenerateItemSeparados(num, item, fecha, valor));
       }

       /// <summary>
       /// This overload also stores the code, unit value, discount and tax fields that DrawItemsMc
       /// prints in the 133-column invoice.
       /// </summary>
       public void AddItem(string cantidad, string item, string price,string vlrUni, string vlrDes, string cod, string iva)
       {
           OrderItem oi = new OrderItem('?');
           items.Add(oi.GenerateItem(cantidad, item, price, vlrUni, vlrDes, cod, iva));
       }

       /// <summary>
       /// This overload stores an OrderItemAverias entry in the same items list, and
       /// DrawItemsAveriasMc reads it back.
       /// </summary>
       public void AddItem(string codigo, string descripcion, string recibida, string entregada)
       {
           OrderItemAverias oi = new OrderItemAverias('?');
           items.Add(oi.GenerateItem(codigo, descripcion, recibida, entregada));
       }

	   /// <summary>
	   /// DrawTotales and DrawTotalesMc read the totals. An empty name prints only the amount in
	   /// the narrow layout and skips the row in the wide one.
	   /// </summary>
	   public void AddTotal(string name,string price)
	   {
  		    OrderTotal ot = new OrderTotal('?');
			totales.Add(ot.GenerateTotal(name,price));
	   }

	   public void AddFooterLine(string line)
	   {
	    	footerLines.Add(line);
	   }

        /// <summary>
        /// Returns lonMax - length spaces, so appending a text of that length fills exactly lonMax
        /// columns. When the text is already lonMax long or longer, the result is an empty string.
        /// </summary>
        private string AlignRightText(int length,int lonMax)
	    {
            string aux = "";
            // With a 5-character text and lonMax 11 the loop runs 6 times, so the text ends
            // exactly at column 11.
            for (int i = 0; i < lonMax - length; i++)
                aux += " ";
            return aux;
	    }

	   /// <summary>
	   /// Builds a row of maxChar dashes; DottedLineMc does the same for the 133-column layouts.
	   /// </summary>
	   private  string DottedLine()
	   {
            string aux = "";
            for (int i = 0; i < maxChar; i++)
                aux += "-";

            return aux;
	   }

       private string DottedLineMc()
       {
           string aux = "";
           for (int i = 0; i < maxCharMc; i++)
               aux += "-";

           return aux;
       }

        /// <summary>
        /// Names are compared exactly, so any difference in case or spacing from the installed
        /// printer name returns false.
        /// </summary>
        public bool PrinterExists(string impresora){           
            foreach (string s in PrinterSettings.InstalledPrinters)
            {
                if (impresora == s)
                return true;                    
            }
            return false;
        }


        /// <summary>
        /// Creates a PrinterSettings for each installed printer name and returns the first one
        /// whose IsDefaultPrinter is true. It returns an empty string when no printer is installed
        /// or none is the default. Every raw and PDF print in this class goes to this printer.
        /// </summary>
        public static string GetImpresoraDefecto()
        {
            for (int i = 0; i < PrinterSettings.InstalledPrinters.Count; i++)
            {
                PrinterSettings myPrinterSettings = new PrinterSettings();
                myPrinterSettings.PrinterName = PrinterSettings.InstalledPrinters[i].ToString();
                if (myPrinterSettings.IsDefaultPrinter == true)
                {
                  return PrinterSettings.InstalledPrinters[i].ToString();
                }
            }
            return "";
  
          }

        /// <summary>
        /// Shows a fixed message box; the call blocks until the box is closed.
        /// </summary>
        public void pruebaMsjBox()
        {
            MessageBox.Show("PRUEBA LLAMADA MENSAJE");
            return;
        }
        /// <summary>
        /// Every raw Print method follows the same order: it opens the temp file first, then the
        /// preparar method draws, closes the file and sends it.
        /// </summary>
        public void PruebaTicketPOS(int formatoImp)
        {
           AbrirFileImpresion(formatoImp);
           prepararPruebaTicketPOS(formatoImp);
        }
        /// <summary>
        /// Layout 1 writes the header lines as plain text. The PDF branch of
        /// prepararTicketInformacion builds its own file and does not use the writer opened here.
        /// </summary>
        public void PrintTicketInformacion(int formatoImp)
        {
            AbrirFileImpresion(formatoImp);
            prepararTicketInformacion(formatoImp);
        }

        /// <summary>
        /// Sets the PDF font and column settings, then draws without opening a text file;
        /// formatoImp 4 builds and prints the PDF.
        /// </summary>
        public void PrintTicketInformacionPDF(int formatoImp, int cantCaracteres, int cantColumnasTabla)
        {
            cantCaracteresPDF = cantCaracteres;
            cantColumnasPDF = cantColumnasTabla;
            prepararTicketInformacion(formatoImp);
        }

        /// <summary>
        /// Only formatoImp 1 writes the header lines. Any other value still sends the file, which
        /// is empty.
        /// </summary>
        public void PrintComandoCajon(int formatoImp)
       {
           AbrirFileImpresion(formatoImp);
           prepararTicketComando(formatoImp);
       }

        public void PrintComandoCajonNew(int formatoImp)
        {
            AbrirFileImpresion(formatoImp);
            prepararTicketComandoNew(formatoImp);
        }

        public void PrintTicket(int formatoImp)
        {
            AbrirFileImpresion(formatoImp);
            prepararTicket( formatoImp);
        }

        public void PrintTicketSeparados(int formatoImp)
        {
            AbrirFileImpresion(formatoImp);
            prepararTicketSeparados(formatoImp);
        }

        public void PrintTicketAveriasMc(int formatoImp)
        {
            AbrirFileImpresion(formatoImp);
            prepararTicketAveriasMc(formatoImp);
        }

        public void PrintTicketAbonoMc(int formatoImp)
        {
            AbrirFileImpresion(formatoImp);
            prepararTicketAbonoMc(formatoImp);
        }

        /// <summary>
        /// Sends the header lines as DrawPruebaPOS formats them; formatoImp is not checked on this
        /// path.
        /// </summary>
        private void prepararPruebaTicketPOS(int formatoImp)
        {
            DrawPruebaPOS();
            swTicket.Close();
            RawPrinterHelper.SendFileToPrinter(GetImpresoraDefecto(), rutaDirtmp);
        }
        /// <summary>
        /// Only formats 1 and 4 do anything. Format 1 sends the header lines as raw text, followed
        /// by blank lines and the ESC i sequence. Format 4 loads the PDF from DrawInfoPDF with
        /// Spire.Pdf and prints one copy on the default printer.
        /// </summary>
        private void prepararTicketInformacion(int formatoImp)
        {
            if (formatoImp == 1)
            {
               DrawInfo();
               swTicket.Close();
               RawPrinterHelper.SendFileToPrinter(GetImpresoraDefecto(), rutaDirtmp);                
            }else if (formatoImp == 4)
            {
                DrawInfoPDF();
                PdfDocument doc = new PdfDocument();
                doc.LoadFromFile(rutaDirtmp);
                doc.PrinterName = GetImpresoraDefecto();
                doc.PrintDocument.PrinterSettings.Copies = 1;
                doc.PrintDocument.Print();
                doc.Dispose();                
            }
        }

        /// <summary>
        /// Builds the PDF, reads it back, deletes the temp file and returns 'OK|' followed by its
        /// Base64 text. Any exception, including one from a malformed header spec, comes back as
        /// 'NO|' followed by the message.
        /// </summary>
        private string prepararTicketInformacionTextoPDF()
        {
            try
            {
                DrawInfoPDF();
                byte[] Archivo = ReadAllBytes(rutaDirtmp);
                string cadena64 = Convert.ToBase64String(Archivo);
                // The file is deleted only after a successful read. If an earlier step throws, the
                // temp PDF stays on disk and the message is returned.
                if (File.Exists(rutaDirtmp))
                {
                    File.Delete(rutaDirtmp);
                }
                
                return "OK|" + cadena64;
            }
            catch (Exception e)
            {
                return "NO|" + e.Message; 
            }
        }

        /// <summary>
        /// For a formatoImp other than 1 nothing is drawn, but the empty file is still closed and
        /// sent.
        /// </summary>
        private void prepararTicketComando(int formatoImp)
        {
            if (formatoImp == 1)
            {
               DrawComandoCajon();
            }
            swTicket.Close();
            RawPrinterHelper.SendFileToPrinter(GetImpresoraDefecto(), rutaDirtmp);
        }

        private void prepararTicketComandoNew(int formatoImp)
        {
            if (formatoImp == 1)
            {
                DrawComandoCajonNew();
            }
            swTicket.Close();
            RawPrinterHelper.SendFileToPrinter(GetImpresoraDefecto(), rutaDirtmp);
        }

        /// <summary>
        /// Layout 1 writes the header, sub-header, items, totals and footer in that order. Any
        /// other value produces the wide paged invoice, where DrawItemsMc itself writes the
        /// headers, totals and footers for each page.
        /// </summary>
        private void prepararTicket(int formatoImp)
        {

            if (formatoImp == 1)
            {
                DrawHeader();
                DrawSubHeader();
                DrawItems();
                DrawTotales();
                DrawFooter();
            }
            else
            {
                DrawItemsMc();               
            }
            swTicket.Close();
            RawPrinterHelper.SendFileToPrinter(GetImpresoraDefecto(), rutaDirtmp);
        }

        /// <summary>
        /// Same as prepararTicket, except that layout 1 places the separated-payment rows between
        /// the items and the totals.
        /// </summary>
        private void prepararTicketSeparados(int formatoImp)
        {
            if (formatoImp == 1)
            {
                DrawHeader();
                DrawSubHeader();
                DrawItems();
                DrawItemsSeparado();
                DrawTotales();
                DrawFooter();
            }
            else
            {
                DrawItemsMc();
            }
            swTicket.Close();
            RawPrinterHelper.SendFileToPrinter(GetImpresoraDefecto(), rutaDirtmp);
        }

        /// <summary>
        /// Only formatoImp 3 draws the damage report; any other value sends an empty file.
        /// </summary>
        private void prepararTicketAveriasMc(int formatoImp)
        {
            if (formatoImp == 3)
            {
                DrawItemsAveriasMc();
            }
            swTicket.Close();
            RawPrinterHelper.SendFileToPrinter(GetImpresoraDefecto(), rutaDirtmp);
        }
        /// <summary>
        /// Only formatoImp 3 draws the DrawItemsAbonoMc report; any other value sends an empty
        /// file.
        /// </summary>
        private void prepararTicketAbonoMc(int formatoImp)
        {
            if (formatoImp == 3)
            {

                DrawItemsAbonoMc();
            }
            swTicket.Close();
            RawPrinterHelper.SendFileToPrinter(GetImpresoraDefecto(), rutaDirtmp);
        }

        /// <summary>
        /// Switches the page to millimetre units and keeps the Graphics in gfx for DrawImage and
        /// YPosition. The other draw calls write to swTicket, so the text writer has to be open
        /// when this handler runs.
        /// </summary>
        private void pr_PrintPage(object sender, PrintPageEventArgs e)
        {
            e.Graphics.PageUnit = GraphicsUnit.Millimeter;
            gfx = e.Graphics;

            DrawImage();
            DrawHeader();
            DrawSubHeader();
            DrawItems();
            DrawTotales();
            DrawFooter();
            // After this the image cannot be drawn again on a later page.
            if(headerImage!=null)
            {
                headerImage.Dispose();
            }
        }

	    /// <summary>
	    /// Returns the vertical offset in the page unit: topMargin, plus count lines of printFont
	    /// height, plus imageHeight.
	    /// </summary>
	    private float YPosition()
	    {
		    return topMargin + (count * printFont.GetHeight(gfx) + imageHeight);
	    }

	    /// <summary>
	    /// Draws the logo at the left margin and the current Y position, then converts its pixel
	    /// height into the space to keep below it: height / 58 * 15, rounded, plus 3. A 116-pixel
	    /// image gives 30 + 3 = 33. Any drawing error is swallowed, and imageHeight then keeps its
	    /// old value.
	    /// </summary>
	    private void DrawImage()
	    {
		    if(headerImage!=null)
		    {
                try
                {
                    this.gfx.DrawImage(this.headerImage, new Point((int)this.leftMargin, (int)this.YPosition()));
                    double LogoMM = ((double)this.headerImage.Height) / 58 * 15;
                    this.imageHeight = (int)Math.Round(LogoMM) + 3;
                }
                catch (Exception){ }
		    }
	    }

        /// <summary>
        /// Sets the font and column settings for the PDF and returns the 'OK|' or 'NO|' result
        /// string. The '¥' cell specs must already be in headerLines.
        /// </summary>
        public string PrintTicketInformacionTextoPDF(int cantCaracteres, int cantColumnasTabla)
        {
            try
            {
                cantCaracteresPDF = cantCaracteres;
                cantColumnasPDF = cantColumnasTabla;

                string cadena = prepararTicketInformacionTextoPDF();
                return cadena;
            }
            catch (Exception e)
            {
                return "NO|" + e.Message;
            }
        }

        /// <summary>
        /// Writes each header line followed by a line break and sends the result as raw bytes.
        /// </summary>
        private void DrawComandoCajon()
        {
            foreach (string header in this.headerLines)
            {
                line = header;
                swTicket.WriteLine(line);
                 count++;
            }
        }

        /// <summary>
        /// Writes the header lines back to back with no separator, so several lines reach the
        /// printer as one continuous sequence.
        /// </summary>
        private void DrawComandoCajonNew()
        {
            foreach (string header in this.headerLines)
            {
                line = header;
                swTicket.Write(line);
                count++;
            }
        }

        /// <summary>
        /// Maps the character count to a Helvetica size, with larger counts giving smaller sizes.
        /// Only the listed counts change the size, and any other count keeps 8 points. For example,
        /// 63 gives 5 points and 22 gives 16.
        /// </summary>
        public Font fuenteImpresionPDF()
        {
            iTextSharp.text.Font fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 8f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            if (this.cantCaracteresPDF == 63)
            {
                fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 5f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }
            if (this.cantCaracteresPDF == 61)
            {
                fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 5.5f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }
            if (this.cantCaracteresPDF == 59)
            {
                fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 6f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }
            if (this.cantCaracteresPDF == 55)
            {
                fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 6.5f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }
            if (this.cantCaracteresPDF == 51)
            {
                fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 7f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }
            if (this.cantCaracteresPDF == 47)
            {
                fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 7.5f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }
            if (this.cantCaracteresPDF == 44)
            {
                fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 8f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }
            if (this.cantCaracteresPDF == 42)
            {
                fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 8.5f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }

            if (this.cantCaracteresPDF == 40)
            {
                fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 8.9f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }

            if (this.cantCaracteresPDF == 35)
            {
               fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 10f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }
            if (this.cantCaracteresPDF == 34)
            {
                fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 10.35f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }
            if (this.cantCaracteresPDF == 33)
            {
                fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 10.7f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }
            if (this.cantCaracteresPDF == 32)
            {
                fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 11.05f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }
            if (this.cantCaracteresPDF == 31)
            {
                fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 11.4f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }
            if (this.cantCaracteresPDF == 30)
            {
                fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 11.9f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }

            if (this.cantCaracteresPDF == 25)
            {
                fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 14f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }

            if (this.cantCaracteresPDF == 22)
            {
                fuenteImpresionPDF = new iTextSharp.text.Font(Font.FontFamily.HELVETICA, 16f, iTextSharp.text.Font.NORMAL, BaseColor.BLACK);
            }


            return fuenteImpresionPDF;
        }

        /// <summary>
        /// Returns the iTextSharp alignment value for the keyword: 0 left, 1 centre, 2 right, 3
        /// justified, 8 justify all lines. An unknown word falls back to 0, and so does a known
        /// word in a different case.
        /// </summary>
        public int alinearTextoPDF(string alineaTexto)
        {
            int alineaTextoPDF = 0;
            if (alineaTexto == "CENTRO")
            {
                alineaTextoPDF = 1;
            }
            else
            {
                if (alineaTexto == "IZQUIERDA")
                {
                    alineaTextoPDF = 0;
                }
                else
                {
                    if (alineaTexto == "DERECHA")
                    {
                        alineaTextoPDF = 2;
                    }
                    else
                    {
                        if (alineaTexto == "JUSTIFICAR")
                        {
                            alineaTextoPDF = 3;
                        }
                        else
                        {
                             if (alineaTexto == "JUSTIFICAR_TODO")
                            {
                                alineaTextoPDF = 8;
                            }
                        }
                    }
                }
            }
            
            return alineaTextoPDF;
        }

        /// <summary>
        /// Builds one borderless table cell from a header spec. TEXTO gives a phrase in the PDF
        /// font with the given alignment and column span, and IMAGEN decodes Base64 image data. Any
        /// other type, or an image that cannot be read, returns the empty full-width cell created
        /// first.
        /// </summary>
        public PdfPCell obtenerDatosCelda(string datoTxt, string columnasTxt, int alineaTxt, string tipoTxt)
        {
            Font fuenteImpresionPDF = this.fuenteImpresionPDF();
            iTextSharp.text.pdf.PdfPCell pdfCell = new iTextSharp.text.pdf.PdfPCell(new Phrase("", fuenteImpresionPDF));
            pdfCell.Border = 0;
            pdfCell.HorizontalAlignment = 0;
            pdfCell.Colspan = cantColumnasPDF;
            if (tipoTxt == "TEXTO")
            {
                // A text that begins with 30 dashes becomes an empty cell with a 0.75-point top
                // border, so a dashed separator is drawn as a ruled line across the cell's span.
                if (datoTxt.StartsWith("------------------------------"))
                {
                    pdfCell = new iTextSharp.text.pdf.PdfPCell(new Phrase("", fuenteImpresionPDF));
                    pdfCell.Border = 0;
                    pdfCell.BorderWidthTop = 0.75f;
                    pdfCell.HorizontalAlignment = alineaTxt;
                    // Convert.ToInt32 throws on a non-numeric span, and that exception propagates
                    // out of DrawInfoPDF.
                    pdfCell.Colspan = Convert.ToInt32(columnasTxt);
                }
                else
                {
                    pdfCell = new iTextSharp.text.pdf.PdfPCell(new Phrase(datoTxt, fuenteImpresionPDF));
                    pdfCell.Border = 0;
                    pdfCell.HorizontalAlignment = alineaTxt;
                    pdfCell.Colspan = Convert.ToInt32(columnasTxt);                    
                }
            }
            else
            {
                if (tipoTxt == "IMAGEN")
                { 
                    //esta línea es la de la imagen a partir de un byte[]
                    byte[] nBuffer = Convert.FromBase64String(datoTxt);
                    // Convert.FromBase64String throws on invalid Base64, which stops the PDF.
                    // Bytes that decode but are not an image give null and an empty cell.
                    Image imagenLogoPDF = Convertir_Bytes_Imagen(nBuffer);
                    if (imagenLogoPDF != null)
                    {
                        // The image is re-encoded as JPEG for the PDF, so any transparency in the
                        // source is not kept.
                        iTextSharp.text.Image myImage = iTextSharp.text.Image.GetInstance(imagenLogoPDF, System.Drawing.Imaging.ImageFormat.Jpeg);
                        float porcentaje = 0f;

                        // myImage.Width is a float, so this is a float ratio that scales any image
                        // to 150 units wide. A 300-unit-wide logo gives 0.5 and ScalePercent(50).
                        porcentaje = 150 / myImage.Width;
                        myImage.ScalePercent((porcentaje * 100));
                        pdfCell = new PdfPCell(myImage);
                        pdfCell.Border = 0;
                        pdfCell.HorizontalAlignment = Element.ALIGN_CENTER;
                        pdfCell.Colspan = cantColumnasPDF;
                    }
                }     
            }

            return pdfCell;
        }

        public static byte[] Convertir_Imagen_Bytes(System.Drawing.Image img)
        {
            // The image goes through a temporary PNG file, deleted once read. Read copies at most
            // the file length in a single call.
            string tmpFileName = Path.GetTempFileName();
            FileStream fs = new FileStream(tmpFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            img.Save(fs, ImageFormat.Png);
            fs.Position = 0;
            Int32 iFileSize = Convert.ToInt32(fs.Length);
            Byte[] documentBytes = new Byte[iFileSize];
            fs.Read(documentBytes, 0, iFileSize);
            fs.Close();
            File.Delete(tmpFileName);

            return documentBytes;
        }

        /// <summary>
        /// Returns null for null input and for bytes that cannot be read as an image, so callers
        /// test for null instead of catching.
        /// </summary>
        public static System.Drawing.Image Convertir_Bytes_Imagen(byte[] bytes)
        {
            if (bytes == null)
                return null;
  
            MemoryStream ms = new MemoryStream(bytes);
            System.Drawing.Bitmap bitmap = null;
            try
            {
                bitmap = new System.Drawing.Bitmap(ms);
                // Mono's Bitmap takes any bytes; reading the size is what throws for a non-image.
                var tamano = bitmap.Size;
            }
            catch(Exception e){
                bitmap = null;
                System.Diagnostics.Debug.WriteLine(e.Message);
            }
            
            return bitmap; 
        }

	    /// <summary>
	    /// Writes the PDF to a new temp file named from the current time to the millisecond and
	    /// leaves its path in rutaDirtmp. Each header line becomes one cell, and cells fill the
	    /// table left to right, starting a new row when their spans fill cantColumnasPDF columns.
	    /// </summary>
	    private void DrawInfoPDF()
        {
            rutaDirtmp = System.IO.Path.GetTempPath();
            string fecha = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            string NombreArchivo = "TicketGlo_" + fecha + ".pdf";
            rutaDirtmp += NombreArchivo;

            Document Doc = new Document(new Rectangle(anchoTicketPDF, altoTicketPDF), 0, 0, 0, 0);

            var stream = new FileStream(rutaDirtmp, FileMode.Create);
            var wPdf = iTextSharp.text.pdf.PdfWriter.GetInstance(Doc, stream);
            
            Doc.Open();

            iTextSharp.text.pdf.PdfPTable table = new iTextSharp.text.pdf.PdfPTable(cantColumnasPDF)
            {
                WidthPercentage = porcAnchoPDF,
            };

            iTextSharp.text.Font fuenteImpresionPDF = this.fuenteImpresionPDF();

            iTextSharp.text.pdf.PdfPCell pdfCell = new iTextSharp.text.pdf.PdfPCell(new Phrase("", fuenteImpresionPDF));

            foreach (string header in this.headerLines)
            {
                if (header != "")
                {
                    // A non-empty header needs at least four '¥'-separated parts: text, column
                    // span, alignment keyword and type. With fewer parts the indexing throws
                    // IndexOutOfRangeException. For example, 'TOTAL¥8¥DERECHA¥TEXTO' gives a
                    // right-aligned cell spanning 8 columns.
                    string[] datosHeader = header.Split('¥');
                    string dato = datosHeader[0].Trim();
                    string columnas = datosHeader[1];
                    int alineacion = alinearTextoPDF(datosHeader[2]);
                    string tipo = datosHeader[3];
                                        
                    line = dato;
                    pdfCell = obtenerDatosCelda(line, columnas, alineacion, tipo);
                    table.AddCell(pdfCell);
                    
                }
                else
                {
                    // An empty header line becomes a blank cell spanning the whole table, which
                    // acts as an empty row.
                    pdfCell = obtenerDatosCelda(header, Convert.ToString(cantColumnasPDF), alinearTextoPDF("CENTRO"), "TEXTO");
                    table.AddCell(pdfCell);
                }

                count++;
            }

            line = "";
  
            // The table is added only after all cells exist, and closing the document then writes
            // the PDF before any caller reads rutaDirtmp.
            Doc.Add(table);
            Doc.Close();
            Doc.Dispose();
            wPdf.Dispose();
        }

      
	   /// <summary>
	   /// Writes every header line unchanged, with no cropping to maxChar, then five blank lines
	   /// and the ESC i sequence.
	   /// </summary>
	   private  void DrawInfo()
	   {		
            foreach (string header in this.headerLines)
            {
                line = header;
                swTicket.WriteLine(line);              
                count++;
            }

            line = "";
            swTicket.WriteLine(line);
            swTicket.WriteLine(line);
            swTicket.WriteLine(line);
                swTicket.WriteLine(line);
                swTicket.WriteLine(line);
                swTicket.WriteLine("\x1bi");

        }


	   /// <summary>
	   /// Lines longer than maxChar are cut. Shorter ones are centred while count is below 5 and
	   /// written as they are after that. With maxChar 39, a 19-character header gets (39 - 19) / 2
	   /// = 10 leading spaces. Because count is shared, a header written after other narrow output
	   /// may not be centred at all.
	   /// </summary>
	   private void DrawHeader()
	   {
		   foreach(string header in this.headerLines)
		   {
			   if (header.Length > maxChar)
			   {
				   line = header.Substring(0, maxChar);
				   swTicket.WriteLine(line);
				   count++;
			   }
			   else
			   {
                   if (count < 5)
				   {
                       int EspEnt = (maxChar - header.Length) / 2;
                       string Esp = "";
                       for (int i = 0; i < EspEnt; i++)
                       {
                           Esp += " ";
                       }
                       string lineaCentrada = Esp + header;
                       if (lineaCentrada.Length > maxChar)
                       {
                           lineaCentrada = lineaCentrada.Substring(0, maxChar);
                       }

					   line = lineaCentrada;
				   }
				   else
                   {
					   line = header;
				   }
				   swTicket.WriteLine(line);
				   count++;
			   }					
		   }
	   }

	   /// <summary>
	   /// A line longer than maxChar is cut and written alone. A shorter line is followed by a
	   /// dotted line, so each short sub-header gets its own separator and does not advance count.
	   /// </summary>
	   private  void DrawSubHeader()
	   {
		   foreach(string subHeader in this.subHeaderLines)
		   {		
			   if (subHeader.Length > maxChar)
			   {
				   line = subHeader.Substring(0, maxChar);
				   swTicket.WriteLine(line);
				   count++;
			   }
			   else
			   {
				   line = subHeader;
				   swTicket.WriteLine(line);
				   line = this.DottedLine();
				   swTicket.WriteLine(line);
			   }
		   }
	   }

	   /// <summary>
	   /// Each row is a 24-character name column, a 4-character right-aligned quantity and an
	   /// 11-character right-aligned price. For 'PAN', '2' and '3.500' the row is 'PAN' plus 21
	   /// spaces, three spaces and '2', then six spaces and '3.500': 39 characters.
	   /// </summary>
	   private  void DrawItems()
	   {
		   string printLine = "";
		   string printLineCant = "";
           string printLineValorTotal = "";
		   int restCharacters = 0;
           OrderItem oItem = new OrderItem('?');

           swTicket.WriteLine("DESCRIPCION             CANT    V.TOTAL");
           line = this.DottedLine();
           swTicket.WriteLine(line);
           foreach (string item in items)
		   {		   
				//First we must crop the item name and format it,for 40 column format.
				line = oItem.GetItemName(item);
				if(line.Length>maxCharDescription)
				{
					printLine = line.Substring(0,maxCharDescription);
				}
				else
				{
                    string EspacioName = "";
                    restCharacters = 24 - line.Length;
					for(int i = 0;i<restCharacters;i++)
                        EspacioName += " ";
  
					printLine = line + EspacioName;
				}
                line = oItem.GetItemCantidad(item);
				// A quantity longer than 4 characters is cut to 4.
				if(line.Length > 4)
				{
					printLineCant = line.Substring(0,4);
				}
				else
				{
                    string EspacioCant = "";
                    restCharacters = 4 - line.Length;
					for(int i = 0;i < restCharacters;i++)
                        EspacioCant += " ";
                    printLineCant = EspacioCant + line;
				}
                line = oItem.GetItemPrice(item);
                // A price longer than 11 characters gets no padding and is not cut, so the row
                // grows beyond maxChar.
                var espAlineado = AlignRightText(line.Length,11);
				printLineValorTotal = espAlineado +  line;
                line = printLine + printLineCant + printLineValorTotal;
                swTicket.WriteLine(line);
		   }		
		   line = this.DottedLine();
		   swTicket.WriteLine(line);
           line = "";
           swTicket.WriteLine(line);
	   }

        /// <summary>
        /// Rows are a 5-character left-aligned number, the fixed text 'ABONO SEPARA', a
        /// 10-character right-aligned date and an 11-character right-aligned value, 38 characters
        /// in all.
        /// </summary>
        private void DrawItemsSeparado()
        {
            string printLine = "";
            string printLineNum = "";
            string printLineFecha = "";
            string printLineValor = "";
            int restCharacters = 0;
            OrderItem oItem = new OrderItem('?');

            swTicket.WriteLine("Informacion de Abonos                  ");
            // When prepararTicketSeparados calls this method, DrawItems has just left line empty,
            // so this writes a blank line under the title.
            swTicket.WriteLine(line);

            swTicket.WriteLine("Nro  DESCRIPCION  FECHA           VALOR");
            line = this.DottedLine();
            swTicket.WriteLine(line);
            foreach (string item in itemsSeparado)
            {
                //First we must crop the item name and format it,for 40 column format.
                line = oItem.GetItemCantidad(item);
                if (line.Length > 5)
                {
                    printLineNum = line.Substring(0, 4);
                }
                else
                {
                    string EspacioNum = "";
                    restCharacters = 5 - line.Length;
                    for (int i = 0; i < restCharacters; i++)
                        EspacioNum += " ";

                    printLineNum = line + EspacioNum;
                }

                printLine = "ABONO SEPARA";

                line = oItem.GetItemPrice(item);
                if (line.Length > 10)
                {
                    printLineFecha = line.Substring(0, 9);
                }
                else
                {
                    string EspacioFecha = "";
                    restCharacters = 10 - line.Length;
                    for (int i = 0; i < restCharacters; i++)
                        EspacioFecha += " ";
                    printLineFecha = EspacioFecha + line;
                }
                line = oItem.GetItemVlrUni(item);
                var espAlineado = AlignRightText(line.Length, 11);
                printLineValor = espAlineado + line;

                line = printLineNum + printLine + printLineFecha +  printLineValor;
                swTicket.WriteLine(line);
             }

            line = this.DottedLine();
            swTicket.WriteLine(line);            
            line = "";
            swTicket.WriteLine(line);
        }

	   /// <summary>
	   /// Each row is the name padded with dots to 27 characters, then the amount right-aligned in
	   /// 12. 'TOTAL' with '15.000' gives 'TOTAL' and 22 dots, then six spaces and '15.000'. An
	   /// empty name prints only the right-aligned amount.
	   /// </summary>
	   private void DrawTotales()
	   {
		   OrderTotal oT = new OrderTotal('?');
		   string printLineName = "";
		   string printLineCant = "";


		   foreach(string total in this.totales)
		   {
 				line = oT.GetTotalName(total);
				if(line.Length > 27)
				{
					printLineName = line.Substring(0,27);
				}
				else
				{
					if(line.Length > 0)
					{
                         string Punto = "";
                        int EspDif = 27 - line.Length;
						for (int i = 0; i < EspDif; i++)
							Punto += ".";
  						printLineName = line + Punto;
					}
					else
                    {
						printLineName = "";
					}
				}		
				line = oT.GetTotalCantidad(total);
                var espAlineadoTotal = AlignRightText(line.Length,12);
                printLineCant = espAlineadoTotal + line;
				line = printLineName + printLineCant;
				swTicket.WriteLine(line);
		   }

		   line = this.DottedLine();
		   swTicket.WriteLine(line);
           line = "";
           swTicket.WriteLine(line);
	   }

	   /// <summary>
	   /// Each footer line is centred in maxChar and then padded with spaces to exactly maxChar, so
	   /// every footer row has the same length. A 9-character line on 39 columns gets 15 spaces
	   /// before and 15 after. The footer ends with five blank lines and ESC i.
	   /// </summary>
	   private void DrawFooter()
	   {
            string printLine = "";		   
		    int limite = 0;
		   foreach(string footer in this.footerLines)
		   {
                int EspEnt = (maxChar - footer.Length) / 2;
                string Esp = "";
                for (int i = 0; i < EspEnt; i++)
                {
                    Esp += " ";
                }
                string lineaCentrada = Esp + footer;
                if (lineaCentrada.Length > maxChar)
                {
                    lineaCentrada = lineaCentrada.Substring(0, maxChar);
                }

				line = lineaCentrada;
 			    limite = footer.Length;
				if(limite > maxChar)
				{
					printLine = line.Substring(0,maxChar);
				}
				else
				{
					string EspFalt = "";
				    limite = maxChar - line.Length;
					for(int i = 0; i < limite;i++)
						EspFalt += " ";
  					printLine = line + EspFalt;
				}
				line = printLine;
                swTicket.WriteLine(line);
		   }
		   line = "";
            swTicket.WriteLine(line);
            swTicket.WriteLine(line);
            swTicket.WriteLine(line);
                swTicket.WriteLine(line);
                swTicket.WriteLine(line);
                swTicket.WriteLine("\x1bi");
       }

        /// <summary>
        /// Works like DrawHeader, except that centring stops once count reaches 4 and nothing else
        /// is written.
        /// </summary>
        private void DrawPruebaPOS()
        {
            foreach (string header in this.headerLines)
            {
                if (header.Length > maxChar)
                {
                    line = header.Substring(0, maxChar);
                    swTicket.WriteLine(line);
                    count++;
                }
                else
                {
                    if (count < 4)
                    {
                        int EspEnt = (maxChar - header.Length) / 2;
                        string Esp = "";
                        for (int i = 0; i < EspEnt; i++)
                        {
                            Esp += " ";
                        }
                        string lineaCentrada = Esp + header;
                        if (lineaCentrada.Length > maxChar)
                        {
                            lineaCentrada = lineaCentrada.Substring(0, maxChar);
                        }

                        line = lineaCentrada;
                    }
                    else
                    {
                        line = header;
                    }
                    swTicket.WriteLine(line);
                    count++;
                }
            }
        }

        /// <summary>
        /// Lines longer than maxCharMc are cut to 133. A line that is exactly 'FH' is replaced with
        /// the current date and time in the machine's short formats. Because headerLines is
        /// replaced at the end, only the first page drawn shows header lines. Later pages and later
        /// prints start straight with the dotted line unless new lines are added.
        /// </summary>
        private void DrawHeaderMc()
        {
            foreach (string header in this.headerLines)
            {
                if (header.Length>maxCharMc)
                {
                    string printLine = "";
                    line = header;
                    int limite = header.Length;
                    
                    if (limite > maxCharMc)
                    {
                        printLine = line.Substring(0, maxCharMc);
                    }
                    line = printLine;
                    swTicket.WriteLine(line);
                }
                else
                {
                    line = header;
                    if (line == "FH")
                    {
                        line = "FECHA: " + DateTime.Now.ToShortDateString() + " HORA: " + DateTime.Now.ToShortTimeString();
                    }

                    swTicket.WriteLine(line);
                }

                
            }
            headerLines = new System.Collections.ArrayList();


        }

        /// <summary>
        /// Long lines are written as their first maxChar characters, and short ones are followed by
        /// a 133-dash line. The list is then replaced, so its lines print once.
        /// </summary>
        private void DrawSubHeaderMc()
        {
            foreach (string subHeader in this.subHeaderLines)
            {

                if (subHeader.Length > maxCharMc)
                {
                    line = subHeader.Substring(0, maxChar);
                    swTicket.WriteLine(line);
                    count++;
                }
                else
                {
                    line = subHeader;
                    swTicket.WriteLine(line);
                    line = this.DottedLineMc();
                    swTicket.WriteLine(line);
                }
            }
            subHeaderLines = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Formats each invoice item into one row and flushes a page through imprimirFacturaMc
        /// after every 12 rows and after the last row. With 25 items numPaginas is 3 and the pages
        /// hold 12, 12 and 1 rows. No items means no page at all, so prepararTicket sends an empty
        /// file.
        /// </summary>
        private void DrawItemsMc()
        {
            string printLineName = "";
            string printLineCant = "";
            string printLineIva = "";
            string printLineValortotal = "";
            string printLineValorUnitario = "";
            string printLineValorDescuento = "";
            string printLineCodigo = "";          

            int restCharacters = 0;
            int nCount = 0;
            OrderItem oItem = new OrderItem('?');

            double TotalItems = Convert.ToDouble(items.Count);
            // Math.Ceiling on the double count rounds a partial page up, so 13 items give 2 pages.
            numPaginas = Convert.ToInt32(Math.Ceiling(TotalItems/12));
            pasaPagina = 0;
           
            foreach (string item in items)
            {               
                //First we must crop the item name and format it,for 133 column format.
                line = oItem.GetItemCod(item);
                if (line.Length > 11)
                {
                    printLineCodigo = line.Substring(0, 11);
                }
                else
                {
                    string EspacioCodigo = "";
                    restCharacters = 12 - line.Length;
                    for (int i = 0; i < restCharacters; i++)
                        EspacioCodigo += " ";
                    printLineCodigo = line + EspacioCodigo;
                }

                line = oItem.GetItemName(item);
                if (line.Length > maxCharDescriptionMc)
                {
                    printLineName = line.Substring(0, maxCharDescriptionMc) + " ";
                }
                else
                {
                    string EspacioName = "";
                    // Short names are padded to maxCharDescriptionMc + 1, so the name column is 68
                    // wide with a trailing space either way. Long names get the space appended
                    // after the cut.
                    restCharacters = (maxCharDescriptionMc + 1) - line.Length;
                    for (int i = 0; i < restCharacters; i++)
                        EspacioName += " ";

                    printLineName = line + EspacioName;                                          
                }

                line = oItem.GetItemIva(item);
                if (line.Length > 5)
                {
                    printLineIva = line.Substring(0, 5) + " ";
                }
                else
                {
                    string EspacioIva = "";
                    restCharacters = 6 - line.Length;
                    for (int i = 0; i < restCharacters; i++)
                        EspacioIva += " ";
                    printLineIva = line + EspacioIva;
                }

                // This assignment replaces the branch result above. The tax value is right-aligned
                // in 5 and followed by a space, so '19' becomes three spaces, '19' and a space,
                // and a longer value is not cut.
                var espAlineadoIva = AlignRightText(line.Length, 5);
                printLineIva = espAlineadoIva +   line + " ";

                line = oItem.GetItemCantidad(item);
                var espAlineadoTotal = AlignRightText(line.Length, 11);
                printLineValortotal = espAlineadoTotal + line + " ";
 

                if (line.Length > 11)
                {
                    printLineCant = line.Substring(0, 11) + " ";
                }
                else
                {
                    string EspacioCant = "";
                    restCharacters = 12 - line.Length;
                    for (int i = 0; i < restCharacters; i++)
                        EspacioCant += " ";
                    printLineCant = line + EspacioCant;
                }

                // This replaces the left-aligned quantity with a version right-aligned to 11
                // characters. The quantity string also filled printLineValortotal above, but that
                // value is overwritten below by the price.
                espAlineadoTotal = AlignRightText(line.Length, 11);
                printLineCant = espAlineadoTotal + line + " ";

                // The item price fills the V.Total column, right-aligned in 11 with a trailing
                // space.
                line = oItem.GetItemPrice(item);
                espAlineadoTotal = AlignRightText(line.Length, 11);
                printLineValortotal = espAlineadoTotal + line + " ";


                line = oItem.GetItemVlrUni(item);
                espAlineadoTotal = AlignRightText(line.Length, 11);
                printLineValorUnitario = espAlineadoTotal + line + " ";

                line = oItem.GetItemVlrDes(item);
                espAlineadoTotal = AlignRightText(line.Length, 11);
                printLineValorDescuento = espAlineadoTotal + line + " ";

                // The row's column order is code, name, tax, quantity, unit value, discount and
                // total, matching the title line in imprimirFacturaMc.
                line = printLineCodigo + printLineName + printLineIva + printLineCant + printLineValorUnitario + printLineValorDescuento + printLineValortotal;
                nItemsPag++;
                nCount++;

                listaItems.Add(line);
                // The 12-row check runs first. When the item count is a multiple of 12, the last
                // row flushes its page here and the last-item test is not reached, so no empty
                // extra page is written.
                if (nItemsPag == 12)
                {
                    imprimirFacturaMc(listaItems);
                }
                else
                {
                    if (nCount == items.Count)
                    {
                        imprimirFacturaMc(listaItems);
                    }
                }
            }

            // Because items is replaced after the loop, a later print on this object does not
            // repeat these rows.
            items = new System.Collections.ArrayList();

        }

        /// <summary>
        /// Writes one page: the header lines, the column titles between dotted lines, the buffered
        /// rows, blank padding, the totals and the footer. It then clears the page buffer and row
        /// count for the next page.
        /// </summary>
        public void imprimirFacturaMc(List<string> objImpresion)
        {
            DrawHeaderMc();
            line = this.DottedLineMc();
            swTicket.WriteLine(line);
            swTicket.WriteLine("Codigo      Descripcion                                                          %Iva    Cantidad  V.Unitario V.Descuento     V.Total");
            swTicket.WriteLine(line);
            
            for (int i = 0; i < objImpresion.Count; i++)
            {
                swTicket.WriteLine(objImpresion[i]);
            }

            // This pads a short page with 12 - nItemsPag blank lines so the totals and footer land
            // in the same place; 5 items gives 7 blank lines.
            if (nItemsPag < 12)
            {
                int NumNewLines = 12 - nItemsPag;
                for (int r = 0; r < NumNewLines; r++)
                {
                    swTicket.WriteLine("");
                }
            }
            line = this.DottedLineMc();
            swTicket.WriteLine(line);
            DrawTotalesMc();
            DrawFooterMc();
            listaItems = new List<string>();
            nItemsPag = 0;
        }

        /// <summary>
        /// Each name is padded with dots to 25 characters and each amount right-aligned in 10, and
        /// rows with an empty name are skipped. The closing dotted and blank lines depend only on
        /// the last total's name. The list is then replaced, so totals appear only on the first
        /// page.
        /// </summary>
        private void DrawTotalesMc()
        {
            OrderTotal oT = new OrderTotal('?');
            string printLineName = "";
            string printLineCant = "";


            foreach (string total in this.totales)
            {
                line = oT.GetTotalName(total);
                if (line.Length > 25)
                {
                    printLineName = line.Substring(0, 25);
                }
                else
                {
                    if (line.Length > 0)
                    {
                        string Punto = "";
                        int EspDif = 25 - line.Length;
                        for (int i = 0; i < EspDif; i++)
                            Punto += ".";
                        printLineName = line + Punto;
                    }
                    else
                    {
                        printLineName = "";
                    }
                }
                if (printLineName.Length > 0)
                {
                    line = oT.GetTotalCantidad(total);
                    var espAlineadoTotal = AlignRightText(line.Length, 10);
                    printLineCant = espAlineadoTotal + line;
                    line = printLineName + printLineCant;
                    swTicket.WriteLine(line);
                }
             }
            if (printLineName.Length > 0)
            {
                line = this.DottedLineMc();
                swTicket.WriteLine(line);

                line = "";
                swTicket.WriteLine(line);
            }
            totales = new System.Collections.ArrayList();

           
        }

        /// <summary>
        /// Footer lines of up to 133 characters are padded to 133. On any page before the last,
        /// everything after column 95 is blanked, so a 120-character line keeps its first 95
        /// characters plus 38 spaces. Longer lines are cut to 95 on those pages and to 133 on the
        /// last page.
        /// </summary>
        private void DrawFooterMc()
        {
            string printLine = "";
            int limite = 0;

            // Each call counts one printed page. With more than one page pasaPagina rises 1, 2, 3
            // and so on, from the 0 that each print's item drawing sets.
            if (numPaginas > 1)
                pasaPagina ++;
            else
                pasaPagina = numPaginas;
                
            foreach (string footer in this.footerLines)
            {
                line = footer;
                limite = footer.Length;
                if (limite > maxCharMc)
                {
                    if (numPaginas > 1)
                    {
                        if (pasaPagina < numPaginas)
                            printLine = line.Substring(0, 95);
                        else
                            printLine = line.Substring(0, maxCharMc);
                    }
                    else
                        printLine = line.Substring(0, maxCharMc);
                }
                else
                {
                    string EspFalt = "";
                    line = line.PadRight(maxCharMc);
                    if (numPaginas > 1)
                    {
                        if (pasaPagina < numPaginas)
                            limite = maxCharMc - (line.Substring(0, 95)).Length;
                        else
                            limite = maxCharMc - (line.Substring(0, maxCharMc)).Length;
                    }
                    else
                        limite = maxCharMc - (line.Substring(0, maxCharMc)).Length;
                    for (int i = 0; i < limite; i++)
                        EspFalt += " ";
                    if (numPaginas > 1)
                    {
                        if (pasaPagina < numPaginas)
                            printLine = line.Substring(0,95) + EspFalt;
                        else
                            printLine = line.Substring(0, maxCharMc) + EspFalt;
                    }
                    else
                        printLine = line.Substring(0, maxCharMc) + EspFalt;
                }

                line = printLine;
                swTicket.WriteLine(line);
            }

            // The page marker is written on every page, even after footerLines has been replaced;
            // a single-page report reads 'Pag. 1 de 1'.
            line = "www.tienda.example - Pag. " + pasaPagina + " de " + numPaginas;
            swTicket.WriteLine(line);
            line = "";
            swTicket.WriteLine(line);
            swTicket.WriteLine(line);
            // Replacing footerLines means the footer text appears only on the first page drawn.
            footerLines = new System.Collections.ArrayList();

        }


        /// <summary>
        /// Rows are a 12-character code, a 98-character description, and right-aligned received and
        /// delivered counts of 11 characters plus a space. Pages of 12 rows are flushed through
        /// imprimirAveriasMc in the same way as the invoice. The local count hides the field of the
        /// same name, so this loop leaves the narrow-layout counter unchanged.
        /// </summary>
        private void DrawItemsAveriasMc()
        {
            string printLineRecibidas = "";
            string printLineEntregadas = "";
            string printLineCodigo = "";
            string printLineDescripcion = "";

            int restCharacters = 0;
            int count = 0;
            OrderItemAverias oItem = new OrderItemAverias('?');

            double TotalItems = Convert.ToDouble(items.Count);
            numPaginas = Convert.ToInt32(Math.Ceiling(TotalItems / 12));
            pasaPagina = 0;

            foreach (string item in items)
            {
                //First we must crop the item name and format it,for 133 column format.
                line = oItem.GetItemCodigo(item);
                if (line.Length > 11)
                {
                    printLineCodigo = line.Substring(0, 11);
                }
                else
                {
                    string EspacioCodigo = "";
                    restCharacters = 12 - line.Length;
                    for (int i = 0; i < restCharacters; i++)
                        EspacioCodigo += " ";
                    printLineCodigo = line + EspacioCodigo;
                }

                line = oItem.GetItemDescripcion(item);
                if (line.Length > maxCharDescriptionAveriasMc)
                {
                    printLineDescripcion = line.Substring(0, maxCharDescriptionAveriasMc) + " ";
                }
                else
                {
                    string EspacioName = "";
                    restCharacters = (maxCharDescriptionAveriasMc + 1) - line.Length;
                    for (int i = 0; i < restCharacters; i++)
                        EspacioName += " ";

                    printLineDescripcion = line + EspacioName;
                }
                
                line = oItem.GetItemRecibidas(item);
                if (line.Length > 11)
                {
                    printLineRecibidas = line.Substring(0, 11);
                }
                else
                {
                    string EspacioRecibidas = "";
                    restCharacters = 12 - line.Length;
                    for (int i = 0; i < restCharacters; i++)
                        EspacioRecibidas += " ";
                    printLineRecibidas = line + EspacioRecibidas;
                }
                // These right-aligned values replace the left-aligned padding from the branch
                // above, so a 3-character count gets 8 leading spaces.
                var espAlineadoRec = AlignRightText(line.Length, 11);
                printLineRecibidas = espAlineadoRec + line + " ";

                line = oItem.GetItemEntregadas(item);
                if (line.Length > 11)
                {
                    printLineEntregadas = line.Substring(0, 11);
                }
                else
                {
                    string EspacioEntregadas = "";
                    restCharacters = 12 - line.Length;
                    for (int i = 0; i < restCharacters; i++)
                        EspacioEntregadas += " ";
                    printLineEntregadas = line + EspacioEntregadas;
                }

                var espAlineadoEnt = AlignRightText(line.Length, 11);
                printLineEntregadas = espAlineadoEnt + line + " ";

                line = printLineCodigo + printLineDescripcion + printLineRecibidas + printLineEntregadas;
                nItemsPag++;
                count++;

                listaItems.Add(line);
                if (nItemsPag == 12)
                {
                    imprimirAveriasMc(listaItems);
                }
                else
                {
                    if (count == items.Count)
                    {
                        imprimirAveriasMc(listaItems);
                    }
                }
            }
        }

        /// <summary>
        /// Has the same page shape as the invoice but no totals, and ends each page with
        /// DrawFooterAveriasMc.
        /// </summary>
        public void imprimirAveriasMc(List<string> objImpresion)
        {
            DrawHeaderMc();
            line = this.DottedLineMc();
            swTicket.WriteLine(line);
            swTicket.WriteLine("Codigo      Descripcion                                                                                         Recibidas  Entregadas");
            swTicket.WriteLine(line);
      
            for (int i = 0; i < objImpresion.Count; i++)
            {
                swTicket.WriteLine(objImpresion[i]);
            }

            if (nItemsPag < 12)
            {
                int NumNewLines = 12 - nItemsPag;
                for (int r = 0; r < NumNewLines; r++)
                {
                    swTicket.WriteLine("");
                }
            }
            line = this.DottedLineMc();
            swTicket.WriteLine(line);
            DrawFooterAveriasMc();
            listaItems = new List<string>();
            nItemsPag = 0;
        }

        /// <summary>
        /// pasaPagina counts pages as in DrawFooterMc, and three blank lines separate the footer
        /// text from the page marker. footerLines is left as it is, so every page of the report
        /// repeats the footer.
        /// </summary>
        private void DrawFooterAveriasMc()
        {
            string printLine = "";
            int limite = 0;

            if (numPaginas > 1)
                pasaPagina ++;
            else
                pasaPagina = numPaginas;

            foreach (string footer in this.footerLines)
            {
                line = footer;
                limite = footer.Length;
                if (limite > maxCharMc)
                {
                    // For damage reports, a footer line longer than 133 characters is cut to 95
                    // characters on pages before the last and to 102 on the last page. Lines of
                    // 133 characters or fewer are padded to 133, then cut to 102 and 133 instead.
                    if (numPaginas > 1)
                    {
                        if (pasaPagina < numPaginas)
                            printLine = line.Substring(0, 95);
                        else
                            printLine = line.Substring(0, 102);
                    }
                    else
                        printLine = line.Substring(0, maxCharMc);
                }
                else
                {
                    string EspFalt = "";
                    // On a page before the last, a 110-character line becomes its first 102
                    // characters plus 31 spaces, 133 in all.
                    line = line.PadRight(maxCharMc);
                     if (numPaginas > 1)
                     {
                        if (pasaPagina < numPaginas)
                            limite = maxCharMc - (line.Substring(0, 102)).Length;
                        else
                            limite = maxCharMc - (line.Substring(0, maxCharMc)).Length;
                     }
                     else
                         limite = maxCharMc - (line.Substring(0, maxCharMc)).Length;
                     for (int i = 0; i < limite; i++)
                         EspFalt += " ";
                    if (numPaginas > 1)
                    {
                        if (pasaPagina < numPaginas)
                            printLine = line.Substring(0, 102) + EspFalt;
                        else
                            printLine = line.Substring(0, maxCharMc) + EspFalt;
                     }
                     else
                         printLine = line.Substring(0, maxCharMc) + EspFalt;
                }

                line = printLine;
                swTicket.WriteLine(line);
            }

            line = "";
            swTicket.WriteLine(line);
            swTicket.WriteLine(line);
            swTicket.WriteLine(line);
            line = "www.tienda.example - Pag. " + pasaPagina + " de " + numPaginas;
            swTicket.WriteLine(line);
            line = "";
            swTicket.WriteLine(line);
            swTicket.WriteLine(line);  
        }

        /// <summary>
        /// Rows are a 12-character Factura column, a 98-character description, and right-aligned
        /// movement and value columns of 11 characters plus a space, all read with OrderItemAbono
        /// getters. items is replaced at the end, as in DrawItemsMc.
        /// </summary>
        private void DrawItemsAbonoMc()
        {
            string printLineValor = "";
            string printLineMovimiento = "";
            string printLineFactura = "";
            string printLineDescripcion = "";

            int restCharacters = 0;
            int count = 0;
            OrderItemAbono oItem = new OrderItemAbono('?');

            double TotalItems = Convert.ToDouble(items.Count);
            numPaginas = Convert.ToInt32(Math.Ceiling(TotalItems / 12));
            pasaPagina = 0;

            foreach (string item in items)
            {
                //First we must crop the item name and format it,for 133 column format.
                line = oItem.GetItemFactura(item);
                if (line.Length > 11)
                {
                    printLineFactura = line.Substring(0, 11);
                }
                else
                {
                    string EspacioFactura = "";
                    restCharacters = 12 - line.Length;
                    for (int i = 0; i < restCharacters; i++)
                        EspacioFactura += " ";
                    printLineFactura = line + EspacioFactura;
                }

                line = oItem.GetItemDescripcion(item);
                if (line.Length > maxCharDescriptionAbonoMc)
                {
                    printLineDescripcion = line.Substring(0, maxCharDescriptionAbonoMc) + " ";
                }
                else
                {
                    string EspacioDescripcion = "";
                    restCharacters = (maxCharDescriptionAbonoMc + 1) - line.Length;
                    for (int i = 0; i < restCharacters; i++)
                        EspacioDescripcion += " ";

                    printLineDescripcion = line + EspacioDescripcion;
                }

                line = oItem.GetItemMovimiento(item);
                if (line.Length > 11)
                {
                    printLineMovimiento = line.Substring(0, 11);
                }
                else
                {
                    string EspacioMovimiento = "";
                    restCharacters = 12 - line.Length;
                    for (int i = 0; i < restCharacters; i++)
                        EspacioMovimiento += " ";
                    printLineMovimiento = line + EspacioMovimiento;
                }

                var espAlineadoMov = AlignRightText(line.Length, 11);
                printLineMovimiento = espAlineadoMov +  line + " ";

                line = oItem.GetItemValor(item);
                if (line.Length > 11)
                {
                    printLineValor = line.Substring(0, 11);
                }
                else
                {
                    string EspacioValor = "";
                    restCharacters = 12 - line.Length;
                    for (int i = 0; i < restCharacters; i++)
                        EspacioValor += " ";
                    printLineValor = line + EspacioValor;
                }

                var espAlineadoVlr = AlignRightText(line.Length, 11);
                printLineValor = espAlineadoVlr + line + " ";



                line = printLineFactura + printLineDescripcion + printLineMovimiento + printLineValor;
                nItemsPag++;
                count++;

                listaItems.Add(line);
                if (nItemsPag == 12)
                {
                    imprimirAbonoMc(listaItems);
                }
                else
                {
                    if (count == items.Count)
                    {
                        imprimirAbonoMc(listaItems);
                    }
                }
            }
            items = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Writes one page with the Factura, Movimiento and Valor titles and no totals, then calls
        /// DrawFooterAbonoMc.
        /// </summary>
        public void imprimirAbonoMc(List<string> objImpresion)
        {
            DrawHeaderMc();
            line = this.DottedLineMc();
            swTicket.WriteLine(line);
            swTicket.WriteLine("Factura     Descripcion                                                                                        Movimiento       Valor");
            swTicket.WriteLine(line);
       
            for (int i = 0; i < objImpresion.Count; i++)
            {
                swTicket.WriteLine(objImpresion[i]);
            }

            if (nItemsPag < 12)
            {
                int NumNewLines = 12 - nItemsPag;
                for (int r = 0; r < NumNewLines; r++)
                {
                    swTicket.WriteLine("");
                }
            }
            line = this.DottedLineMc();
            swTicket.WriteLine(line);
            DrawFooterAbonoMc();
            listaItems = new List<string>();
            nItemsPag = 0;
        }

        /// <summary>
        /// This footer replaces footerLines at the end, so its footer text prints only on the first
        /// page, while the page marker prints on every page.
        /// </summary>
        private void DrawFooterAbonoMc()
        {
            string printLine = "";
            int limite = 0;

            if (numPaginas > 1)
                pasaPagina ++;
            else
                pasaPagina = numPaginas;

            foreach (string footer in this.footerLines)
            {
                line = footer;
                limite = footer.Length;
                if (limite > maxCharMc)
                {
                    // This uses the same 95/102/133 cut widths as the damage-report footer.
                    if (numPaginas > 1)
                    {
                        if (pasaPagina < numPaginas)
                            printLine = line.Substring(0, 95);
                        else
                            printLine = line.Substring(0, 102);
                    }
                    else
                        printLine = line.Substring(0, maxCharMc);
                }
                else
                {
                    string EspFalt = "";
                    line = line.PadRight(maxCharMc);
                    if (numPaginas > 1)
                    {
                        if (pasaPagina < numPaginas)
                            limite = maxCharMc - (line.Substring(0, 102)).Length;
                        else
                            limite = maxCharMc - (line.Substring(0, maxCharMc)).Length;
                    }
                    else
                        limite = maxCharMc - (line.Substring(0, maxCharMc)).Length;
                     for (int i = 0; i < limite; i++)
                        EspFalt += " ";
                    if (numPaginas > 1)
                    {
                        if (pasaPagina < numPaginas)
                            printLine = line.Substring(0, 102) + EspFalt;
                        else
                            printLine = line.Substring(0, maxCharMc) + EspFalt;
                     }
                    else
                        printLine = line.Substring(0, maxCharMc) + EspFalt;
                }

                line = printLine;
                swTicket.WriteLine(line);
            }

            line = "";
            swTicket.WriteLine(line);
            swTicket.WriteLine(line);
            swTicket.WriteLine(line);
            line = "www.tienda.example - Pag. " + pasaPagina + " de " + numPaginas;
            swTicket.WriteLine(line);

            line = "";
            swTicket.WriteLine(line);
            swTicket.WriteLine(line);

            footerLines = new System.Collections.ArrayList();
        }


        /// <summary>
        /// Advances count by one line without writing to the file, so only positions computed by
        /// YPosition move.
        /// </summary>
        private void DrawEspacio()
        {
            line = "";
            count++;
        }

        /// <summary>
        /// Creates a new text file in the temp folder, named with the time to the millisecond,
        /// keeps its path in rutaDirtmp and opens swTicket on it. A StreamWriter given only a path
        /// writes UTF-8, so characters outside ASCII reach the printer as multi-byte sequences.
        /// </summary>
        private void AbrirFileImpresion(int formatoImp)
        {

            rutaDirtmp = System.IO.Path.GetTempPath();
            string fecha = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            string NombreArchivo = "TicketGlo_" + fecha + ".txt";
            rutaDirtmp += NombreArchivo;
                         
            // Create a file to write to.
             swTicket = new StreamWriter(rutaDirtmp);           
        }

        /// <summary>
        /// Shows a fixed message box and returns 'OK' once the box is closed; aboutPrueba does the
        /// same with another text.
        /// </summary>
        public static string aboutTMP ()
        {
            MessageBox.Show("ACERCA DE TMP");
            return "OK";
        }

        public static string aboutPrueba()
        {
            MessageBox.Show("ACERCA DE PRUEBA");

            return "OK";
        }

        /// <summary>
        /// Returns 'OK|64' or 'OK|32' from Environment.Is64BitOperatingSystem. On an exception, the
        /// full exception text follows 'ERROR|'.
        /// </summary>
        public string VersionSO()
        {
            try
            {
                bool version64 = Environment.Is64BitOperatingSystem;

                if (version64)
                {
                    return "OK|64";
                }
                else
                {
                    return "OK|32";
                }
            }
            catch (Exception ex)
            {
                return "ERROR|"+ ex;
            }
        }

        /// <summary>
        /// Creates a new ClsHuellaDigital and returns its result string unchanged. Any exception
        /// becomes 'ERROR¢' followed by the full exception text, stack trace included.
        /// </summary>
        public string CapturarHuella()
        {

            try
            {
                ClsHuellaDigital huellaDigital = new ClsHuellaDigital();
                return huellaDigital.capturarHuella();
            }
            catch (Exception ex)
            {
                return "ERROR¢" + ex;
            }
        }

        /// <summary>
        /// Follows the same pattern as CapturarHuella, with a fresh ClsHuellaDigital on each call.
        /// </summary>
        public string LeerHuella()
        {
            try
            {
                ClsHuellaDigital huellaDigital = new ClsHuellaDigital();
                return huellaDigital.leerHuella();
            }
            catch (Exception ex)
            {
                return "ERROR¢" + ex;
            }
        }

        /// <summary>
        /// Passes both strings through unchanged and returns the comparison result as given, or
        /// 'ERROR¢' with the exception text.
        /// </summary>
        public string CompararHuellas(string huellaCaptura, string huellaLectura)
        {
            try
            {
                ClsHuellaDigital huellaDigital = new ClsHuellaDigital();
                string cadena = huellaDigital.compararHuellas(huellaCaptura, huellaLectura);
                return cadena;
            }
            catch (Exception ex)
            {
                return "ERROR¢" + ex;
            }
        }

        /// <summary>
        /// Passes the path, file name and the two size strings through unchanged. Failures come
        /// back with the same 'ERROR¢' prefix.
        /// </summary>
        public string CapturarFoto(string rutaGuardar, string nombreArchivo,string tHor,string tVer)
        {
            try
            {
                ClsHuellaDigital huellaDigital = new ClsHuellaDigital();
                string cadena = huellaDigital.capturarFoto(rutaGuardar, nombreArchivo,tHor,tVer);
                return cadena;
            }
            catch (Exception ex)
            {
                return "ERROR¢" + ex;
            }
        }

        /// <summary>
        /// Reads the whole file with one Read call into a buffer sized to the file length; the
        /// length is cast to int.
        /// </summary>
        public byte[] ReadAllBytes(string fileName)
        {
            byte[] buffer = null;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                buffer = new byte[fs.Length];
                fs.Read(buffer, 0, (int)fs.Length);
            }
            return buffer;
        }


    /// <summary>
    /// Decodes a Base64 PDF, loads it through MergeFiles as a one-stream merge and prints one copy
    /// at actual size on the default printer. Decoding and printing errors are not caught here and
    /// reach the caller, so 'OK' means only that no exception occurred.
    /// </summary>
    public string PrintInformacionPDF64(string pdf64)
        {
            using (MemoryStream pdfMemoryStream = new MemoryStream(Convert.FromBase64String(pdf64)))
            {
                using (PdfDocumentBase mergedFiles = PdfDocument.MergeFiles(new Stream[] { pdfMemoryStream }))
                {
                    using (PdfDocument printer = new PdfDocument())
                    {
                        printer.PDFStandard = mergedFiles;
                        printer.PageScaling = PdfPrintPageScaling.ActualSize;
                        printer.PrinterName = GetImpresoraDefecto();
                        printer.PrintDocument.PrinterSettings.Copies = 1;
                        printer.PrintDocument.Print();
                        printer.Dispose();                        
                    }
                }
                
            }
            return "OK";
            
        }
        
        /// <summary>
        /// Expects parts separated by '¢'. Part 0 holds the cell specs separated by '|', part 2 the
        /// character count and part 3 the column count, and part 1 is not read. For
        /// 'A¥16¥CENTRO¥TEXTO|¢x¢47¢16' this adds two header lines, a centred cell and a blank row,
        /// and builds the PDF with 7.5-point text in 16 columns. Any failure returns 'NO|' followed
        /// by the message.
        /// </summary>
        public string PrintTicketInformacionTextoPDF(string datos)
        {
            try
            {

                string[] lineIpos = datos.Split('¢');
                string camposIpos = lineIpos[0];
                int cantCaracteres = Convert.ToInt32(lineIpos[2]);
                int cantColumnasTabla = Convert.ToInt32(lineIpos[3]);

                string[] camposSplit = camposIpos.Split('|');
                foreach (string campo in camposSplit)
                {
                    // Lines are appended to headerLines, which still holds any lines added earlier
                    // on this object.
                    AddHeaderLine(campo);
                }
                string resultado = PrintTicketInformacionTextoPDF(cantCaracteres, cantColumnasTabla);
                return resultado;
            }
            catch (Exception e)
            {
                return "NO|" + e.Message;
            }
        }

    }
}
