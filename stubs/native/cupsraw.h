/* Part of the native stand-ins in stubs/native: hands a buffer to a CUPS queue as one raw job. */
#include <cups/cups.h>
#include <stdlib.h>
#include <string.h>

typedef struct { char *data; size_t len; } buffer_t;

static void buffer_add(buffer_t *b, const void *data, size_t len)
{
    b->data = realloc(b->data, b->len + len);
    memcpy(b->data + b->len, data, len);
    b->len += len;
}

/* Returns 1 when CUPS took the job, 0 (with errno set by CUPS) when it did not. */
static int submit_raw(const char *queue, const char *title, const buffer_t *b)
{
    int job = cupsCreateJob(CUPS_HTTP_DEFAULT, queue, title, 0, NULL);
    if (job <= 0)
        return 0;
    if (cupsStartDocument(CUPS_HTTP_DEFAULT, queue, job, title, CUPS_FORMAT_RAW, 1) != HTTP_STATUS_CONTINUE)
        return 0;
    if (b->len > 0 && cupsWriteRequestData(CUPS_HTTP_DEFAULT, b->data, b->len) != HTTP_STATUS_CONTINUE)
        return 0;
    return cupsFinishDocument(CUPS_HTTP_DEFAULT, queue) == IPP_STATUS_OK;
}
