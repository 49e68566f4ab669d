/*
 * Stand-in for the Windows kernel32 profile API (GetPrivateProfileString,
 * WritePrivateProfileString) that IniHelper calls through DllImport("kernel32").
 * Built to libkernel32.so and placed beside the assemblies, where Mono finds it.
 * It reads and writes real INI files: "[section]" lines and "key=value" lines.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

/* Is the line "[section]"? */
static int is_section(const char *line, const char **name, size_t *len)
{
    const char *s = line, *close;
    while (isspace((unsigned char)*s))
        s++;
    if (*s != '[' || (close = strchr(s, ']')) == NULL)
        return 0;
    *name = s + 1;
    *len = (size_t)(close - s - 1);
    return 1;
}

static int section_matches(const char *line, const char *section)
{
    const char *name;
    size_t len;
    return is_section(line, &name, &len) && len == strlen(section) && strncasecmp(name, section, len) == 0;
}

/* Does "key=value" have this key? Then *value points after '='. */
static int key_matches(char *line, const char *key, char **value)
{
    char *eq = strchr(line, '=');
    int same;
    if (eq == NULL || line[0] == ';' || line[0] == '#')
        return 0;
    *eq = '\0';
    same = strcasecmp(trim(line), key) == 0;
    *eq = '=';
    *value = eq + 1;
    return same;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *retValue, int size, const char *filePath)
{
    const char *found = def ? def : "";
    char line[4096], copy[4096], *value;
    int in_section = 0, n;
    FILE *f = filePath ? fopen(filePath, "r") : NULL;

    if (f != NULL)
    {
        while (fgets(line, sizeof line, f) != NULL)
        {
            const char *name;
            size_t len;
            if (is_section(line, &name, &len))
            {
                in_section = section_matches(line, section);
                continue;
            }
            strcpy(copy, line);
            if (in_section && key_matches(copy, key, &value))
            {
                strcpy(line, trim(value));
                found = line;
                break;
            }
        }
        fclose(f);
    }
    if (size <= 0)
        return 0;
    n = (int)strlen(found);
    if (n > size - 1)
        n = size - 1;
    memcpy(retValue, found, (size_t)n);
    retValue[n] = '\0';
    return n;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *filePath)
{
    char *text = NULL, *line, *next, *value;
    long length = 0;
    int in_section = 0, section_seen = 0, written = 0;
    FILE *f = fopen(filePath, "r"), *out;

    if (f != NULL)
    {
        fseek(f, 0, SEEK_END);
        length = ftell(f);
        fseek(f, 0, SEEK_SET);
        text = calloc((size_t)length + 1, 1);
        length = (long)fread(text, 1, (size_t)length, f);
        fclose(f);
    }
    if ((out = fopen(filePath, "w")) == NULL)
    {
        free(text);
        return 0;
    }
    for (line = text; line != NULL && *line != '\0'; line = next)
    {
        char copy[4096];
        const char *name;
        size_t len;
        next = strchr(line, '\n');
        if (next != NULL)
            *next++ = '\0';
        if (is_section(line, &name, &len))
        {
            /* Leaving the section without the key: add it at the section's end. */
            if (in_section && !written)
            {
                fprintf(out, "%s=%s\n", key, val);
                written = 1;
            }
            in_section = section_matches(line, section);
            section_seen |= in_section;
        }
        else if (in_section && !written)
        {
            strncpy(copy, line, sizeof copy - 1);
            copy[sizeof copy - 1] = '\0';
            if (key_matches(copy, key, &value))
            {
                fprintf(out, "%s=%s\n", key, val);
                written = 1;
                continue;
            }
        }
        fprintf(out, "%s\n", line);
    }
    if (!written)
    {
        if (!section_seen)
            fprintf(out, "[%s]\n", section);
        fprintf(out, "%s=%s\n", key, val);
    }
    fclose(out);
    free(text);
    return 1;
}
