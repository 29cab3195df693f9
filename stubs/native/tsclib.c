/* Stand-in for the TSC label printer's driver library TSCLIB.dll (built as libtsclib.so; MyActiveX.dll.config maps
 * both of its install paths to it under Mono): the calls MyActiveX's ClsImprimirCodBarrasTSC makes. Each call adds the
 * TSPL command it stands for; closeport sends the label's commands raw to the CUPS queue named after the printer,
 * with its spaces made underscores. */
#include <stdarg.h>
#include <stdio.h>
#include "cupsraw.h"

static char *queue;
static buffer_t label;

static int command(const char *format, ...)
{
    char line[1024];
    va_list args;
    va_start(args, format);
    int len = vsnprintf(line, sizeof line - 2, format, args);
    va_end(args);
    if (len < 0 || len > (int)sizeof line - 3)
        return 0;
    memcpy(line + len, "\r\n", 2);
    buffer_add(&label, line, len + 2);
    return 1;
}

int openport(const char *printername)
{
    free(queue);
    queue = strdup(printername);
    for (char *c = queue; *c; c++)
        if (*c == ' ')
            *c = '_';
    label.len = 0;
    return 1;
}

int setup(const char *width, const char *height, const char *speed, const char *density, const char *sensor,
          const char *vertical, const char *offset)
{
    /* sensor 0 is the gap sensor, 1 the black mark; vertical is the gap (or mark) height and offset its offset. */
    return command("SIZE %s mm, %s mm", width, height)
        && command("%s %s mm, %s mm", strcmp(sensor, "1") == 0 ? "BLINE" : "GAP", vertical, offset)
        && command("SPEED %s", speed) && command("DENSITY %s", density);
}

int clearbuffer(void) { return command("CLS"); }

int barcode(const char *x, const char *y, const char *type, const char *height, const char *readable,
            const char *rotation, const char *narrow, const char *wide, const char *code)
{
    return command("BARCODE %s,%s,\"%s\",%s,%s,%s,%s,%s,\"%s\"", x, y, type, height, readable, rotation, narrow, wide, code);
}

int printerfont(const char *x, const char *y, const char *fonttype, const char *rotation, const char *xmul,
                const char *ymul, const char *text)
{
    return command("TEXT %s,%s,\"%s\",%s,%s,%s,\"%s\"", x, y, fonttype, rotation, xmul, ymul, text);
}

int printlabel(const char *set, const char *copy) { return command("PRINT %s,%s", set, copy); }

int closeport(void)
{
    if (queue == NULL)
        return 0;
    int ok = submit_raw(queue, "TSC label", &label);
    free(queue);
    queue = NULL;
    label.len = 0;
    return ok;
}
