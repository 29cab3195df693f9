/* Stand-in for Windows' spooler API winspool.Drv (built as libwinspool.Drv.so, where Mono looks for it): the calls
 * MyActiveX's RawPrinterHelper makes. A document's bytes are gathered and handed to CUPS as one raw job on the named
 * queue at EndDocPrinter. An unknown printer fails OpenPrinterA with ERROR_INVALID_PRINTER_NAME, as Windows does. */
#include <errno.h>
#include "cupsraw.h"

#define ERROR_INVALID_PRINTER_NAME 1801
#define ERROR_INVALID_HANDLE 6

typedef struct { char *pDocName; char *pOutputFile; char *pDataType; } DOCINFOA;
typedef struct { char *name; char *title; int in_doc; buffer_t doc; } printer_t;

int OpenPrinterA(const char *name, printer_t **handle, void *defaults)
{
    cups_dest_t *dests;
    int count = cupsGetDests(&dests);
    int found = name != NULL && cupsGetDest(name, NULL, count, dests) != NULL;
    cupsFreeDests(count, dests);
    *handle = NULL;
    if (!found) {
        errno = ERROR_INVALID_PRINTER_NAME;
        return 0;
    }
    *handle = calloc(1, sizeof(printer_t));
    (*handle)->name = strdup(name);
    return 1;
}

int StartDocPrinterA(printer_t *p, int level, DOCINFOA *info)
{
    if (p == NULL) { errno = ERROR_INVALID_HANDLE; return 0; }
    free(p->title);
    p->title = strdup(info != NULL && info->pDocName != NULL ? info->pDocName : "document");
    p->doc.len = 0;
    p->in_doc = 1;
    return 1;
}

int StartPagePrinter(printer_t *p) { return p != NULL && p->in_doc; }

int EndPagePrinter(printer_t *p) { return p != NULL && p->in_doc; }

int WritePrinter(printer_t *p, const void *data, int count, int *written)
{
    *written = 0;
    if (p == NULL || !p->in_doc) { errno = ERROR_INVALID_HANDLE; return 0; }
    buffer_add(&p->doc, data, count);
    *written = count;
    return 1;
}

int EndDocPrinter(printer_t *p)
{
    if (p == NULL || !p->in_doc) { errno = ERROR_INVALID_HANDLE; return 0; }
    p->in_doc = 0;
    return submit_raw(p->name, p->title, &p->doc);
}

int ClosePrinter(printer_t *p)
{
    if (p == NULL) { errno = ERROR_INVALID_HANDLE; return 0; }
    free(p->name);
    free(p->title);
    free(p->doc.data);
    free(p);
    return 1;
}
