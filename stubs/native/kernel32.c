/* Stand-in for the three kernel32 calls of src/IDllImport.cs, which Mono lacks: LoadLibrary,
   GetProcAddress and FreeLibrary over dlopen, dlsym and dlclose. fenteLor.dll.config maps
   kernel32.dll to this library. '\' in a path is read as '/'. */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>

void *LoadLibrary(const char *path)
{
    char *unixPath = strdup(path);
    for (char *c = unixPath; *c; c++)
        if (*c == '\\')
            *c = '/';
    void *lib = dlopen(unixPath, RTLD_NOW);
    free(unixPath);
    return lib;
}

void *GetProcAddress(void *lib, const char *name)
{
    return dlsym(lib, name);
}

int FreeLibrary(void *lib)
{
    return dlclose(lib) == 0;
}
