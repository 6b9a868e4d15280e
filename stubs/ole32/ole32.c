/* Stand-in for Windows' ole32.dll, built as libole32.so beside the installer (Mono finds it
 * there for [DllImport("ole32.dll")]). CoRegisterMessageFilter keeps the filter the caller
 * registers (holding a reference on it) and hands back the one registered before (with the
 * reference it held, as COM does for an out interface); there is no COM call for the filter
 * to watch over here. */
#include <stddef.h>

typedef struct Unknown Unknown;
typedef struct
{
	long (*QueryInterface)(Unknown *self, const void *iid, void **object);
	unsigned long (*AddRef)(Unknown *self);
	unsigned long (*Release)(Unknown *self);
} UnknownVtbl;
struct Unknown
{
	const UnknownVtbl *vtbl;
};

static Unknown *current_filter;

int CoRegisterMessageFilter(Unknown *new_filter, Unknown **old_filter)
{
	if (new_filter != NULL)
		new_filter->vtbl->AddRef(new_filter);
	if (old_filter != NULL)
		*old_filter = current_filter;
	else if (current_filter != NULL)
		current_filter->vtbl->Release(current_filter);
	current_filter = new_filter;
	return 0;
}
