/*
 * Stand-in for the native SQLite.Interop library of System.Data.SQLite
 * (1.0.111), whose NuGet package ships it only for Windows and linux-x64.
 * It is a thin layer over the system's libsqlite3, built at build time:
 *
 *   gcc -shared -fPIC -O2 -o libSQLite.Interop.so SQLite.Interop.c -lsqlite3
 *
 * and placed beside the exe, where Mono finds it for "SQLite.Interop.dll".
 * The plain sqlite3_* entry points resolve through libsqlite3; this file
 * defines only the *_interop and interop_* functions the assembly imports.
 * Lengths returned through "len" are in bytes (2 per UTF-16 unit).
 * The few functions that need SQLite internals answer "not available".
 * Of the original's extension SQL functions (extFuncs), only the two that
 * System.Data.SQLite.EF6 emits are given: last_rows_affected() and charindex().
 */
#include <string.h>
#include <sqlite3.h>

typedef void (*func_cb)(sqlite3_context *, int, sqlite3_value **);
typedef void (*final_cb)(sqlite3_context *);

static int len8(const char *s) { return s ? (int)strlen(s) : 0; }

static int len16(const void *p)
{
  const unsigned short *s = p;
  int n = 0;
  if (s) while (s[n]) n++;
  return n * 2;
}

/* const char *NAME_interop(stmt, index, &len) for the UTF-8 and UTF-16 name getters */
#define NAME8(f) \
  const char *f##_interop(sqlite3_stmt *stmt, int i, int *len) \
  { const char *p = f(stmt, i); *len = len8(p); return p; }
#define NAME16(f) \
  const void *f##_interop(sqlite3_stmt *stmt, int i, int *len) \
  { const void *p = f(stmt, i); *len = len16(p); return p; }

NAME8(sqlite3_bind_parameter_name)
NAME8(sqlite3_column_database_name)   NAME16(sqlite3_column_database_name16)
NAME8(sqlite3_column_decltype)        NAME16(sqlite3_column_decltype16)
NAME8(sqlite3_column_name)            NAME16(sqlite3_column_name16)
NAME8(sqlite3_column_origin_name)     NAME16(sqlite3_column_origin_name16)
NAME8(sqlite3_column_table_name)      NAME16(sqlite3_column_table_name16)

const unsigned char *sqlite3_column_text_interop(sqlite3_stmt *stmt, int i, int *len)
{
  const unsigned char *p = sqlite3_column_text(stmt, i);
  *len = p ? sqlite3_column_bytes(stmt, i) : 0;
  return p;
}

const void *sqlite3_column_text16_interop(sqlite3_stmt *stmt, int i, int *len)
{
  const void *p = sqlite3_column_text16(stmt, i);
  *len = p ? sqlite3_column_bytes16(stmt, i) : 0;
  return p;
}

const unsigned char *sqlite3_value_text_interop(sqlite3_value *v, int *len)
{
  const unsigned char *p = sqlite3_value_text(v);
  *len = p ? sqlite3_value_bytes(v) : 0;
  return p;
}

const void *sqlite3_value_text16_interop(sqlite3_value *v, int *len)
{
  const void *p = sqlite3_value_text16(v);
  *len = p ? sqlite3_value_bytes16(v) : 0;
  return p;
}

const char *sqlite3_errmsg_interop(sqlite3 *db, int *len)
{
  const char *p = sqlite3_errmsg(db);
  *len = len8(p);
  return p;
}

int sqlite3_prepare_interop(sqlite3 *db, const char *sql, int nBytes,
                            sqlite3_stmt **stmt, const char **remain, int *nRemain)
{
  int rc;
  *remain = NULL;
  rc = sqlite3_prepare_v2(db, sql, nBytes, stmt, remain);
  *nRemain = len8(*remain);
  return rc;
}

int sqlite3_table_column_metadata_interop(sqlite3 *db, const char *dbName,
    const char *tblName, const char *colName, const char **dataType,
    const char **collSeq, int *notNull, int *primaryKey, int *autoInc,
    int *dtLen, int *csLen)
{
  int rc;
  *dataType = *collSeq = NULL;
  rc = sqlite3_table_column_metadata(db, dbName, tblName, colName, dataType,
                                     collSeq, notNull, primaryKey, autoInc);
  *dtLen = len8(*dataType);
  *csLen = len8(*collSeq);
  return rc;
}

int sqlite3_malloc_size_interop(void *p) { return (int)sqlite3_msize(p); }

const char *interop_libversion(void) { return sqlite3_libversion(); }
const char *interop_sourceid(void) { return sqlite3_sourceid(); }
int interop_compileoption_used(const char *name) { return sqlite3_compileoption_used(name); }
const char *interop_compileoption_get(int n) { return sqlite3_compileoption_get(n); }

int sqlite3_close_interop(sqlite3 *db) { return sqlite3_close_v2(db); }
int sqlite3_finalize_interop(sqlite3_stmt *stmt) { return sqlite3_finalize(stmt); }
int sqlite3_reset_interop(sqlite3_stmt *stmt) { return sqlite3_reset(stmt); }
int sqlite3_backup_finish_interop(sqlite3_backup *b) { return sqlite3_backup_finish(b); }
int sqlite3_blob_close_interop(sqlite3_blob *b) { return sqlite3_blob_close(b); }
int sqlite3_changes_interop(sqlite3 *db) { return sqlite3_changes(db); }

/* needCollSeq needs SQLite internals; it is ignored. */
int sqlite3_create_function_interop(sqlite3 *db, const char *name, int nArgs,
    int textRep, void *user, func_cb xFunc, func_cb xStep, final_cb xFinal,
    int needCollSeq)
{
  (void)needCollSeq;
  return sqlite3_create_function(db, name, nArgs, textRep, user, xFunc, xStep, xFinal);
}

/* last_rows_affected(): rows changed by the last INSERT, UPDATE or DELETE (EF6 SaveChanges). */
static void last_rows_affected(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
  (void)argc; (void)argv;
  sqlite3_result_int(ctx, sqlite3_changes(sqlite3_context_db_handle(ctx)));
}

/* charindex(needle, haystack): 1-based character position, 0 if absent (EF6 IndexOf). */
static void charindex(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
  const char *needle = (const char *)sqlite3_value_text(argv[0]);
  const char *hay = (const char *)sqlite3_value_text(argv[1]);
  const char *at;
  int n = 1;
  (void)argc;
  if (!needle || !hay) { sqlite3_result_null(ctx); return; }
  if (!(at = strstr(hay, needle))) { sqlite3_result_int(ctx, 0); return; }
  for (; hay < at; hay++) if ((*hay & 0xC0) != 0x80) n++;
  sqlite3_result_int(ctx, n);
}

/* An empty vfs name means the default one. */
int sqlite3_open_interop(const char *file, const char *vfs, int flags, int extFuncs, sqlite3 **db)
{
  int rc = sqlite3_open_v2(file, db, flags, (vfs && *vfs) ? vfs : NULL);
  if (rc == SQLITE_OK && extFuncs) {
    sqlite3_create_function(*db, "last_rows_affected", 0, SQLITE_UTF8, NULL, last_rows_affected, NULL, NULL);
    sqlite3_create_function(*db, "charindex", 2, SQLITE_UTF8, NULL, charindex, NULL, NULL);
  }
  return rc;
}

/* Same, with the file name in UTF-8 too; a new database gets UTF-16 encoding. */
int sqlite3_open16_interop(const char *file, const char *vfs, int flags, int extFuncs, sqlite3 **db)
{
  int rc = sqlite3_open_interop(file, vfs, flags, extFuncs, db);
  if (rc == SQLITE_OK) sqlite3_exec(*db, "PRAGMA encoding = 'UTF-16'", NULL, NULL, NULL);
  return rc;
}

/* The rest reach SQLite internals that libsqlite3 does not export: not available. */
const char *sqlite3_context_collseq_interop(sqlite3_context *ctx, int *type, int *enc, int *len)
{
  (void)ctx;
  *type = *enc = *len = 0;
  return NULL;
}

/* 2 is what the original answers when the function has no collating sequence. */
int sqlite3_context_collcompare_interop(sqlite3_context *ctx, const void *p1, int l1,
                                        const void *p2, int l2)
{
  (void)ctx; (void)p1; (void)l1; (void)p2; (void)l2;
  return 2;
}

int sqlite3_cursor_rowid_interop(sqlite3_stmt *stmt, int cursor, sqlite3_int64 *rowid)
{
  (void)stmt; (void)cursor;
  *rowid = 0;
  return SQLITE_ERROR;
}

int sqlite3_index_column_info_interop(sqlite3 *db, const char *catalog, const char *index,
    const char *column, int *sortOrder, int *onError, const char **collation, int *collLen)
{
  (void)db; (void)catalog; (void)index; (void)column;
  *sortOrder = *onError = *collLen = 0;
  *collation = NULL;
  return SQLITE_ERROR;
}

int sqlite3_table_cursor_interop(sqlite3_stmt *stmt, int db, int rootPage)
{
  (void)stmt; (void)db; (void)rootPage;
  return -1;
}
