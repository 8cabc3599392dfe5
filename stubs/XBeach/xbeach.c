/*
 * xbeach.c - a plain stand-in for the XBeach engine. It is NOT the XBeach engine: it computes only
 * a plain state from its input (the bed as read, the water level from the tide, a runup gauge
 * from tide and waves), with no hydrodynamics, groundwater or morphology.
 *
 * It exports the seven entry points that XBeachApi
 * (DalreNix.Plugins.XBeach.Common/src/Api/XBeachApi.cs) calls, reads params.txt and the files it
 * names from the current directory, writes xboutput.nc (netCDF classic 64-bit offset) in the
 * layout the reading code expects, and reports through the registered callback and XBLog.txt /
 * XBWarning.txt / XBError.txt. Single-threaded, static state; init may be called again for every
 * run.
 *
 * Build: gcc -shared -fPIC -O2 -o libXBeach.Library.so xbeach.c -lnetcdf -lm
 */
#define _POSIX_C_SOURCE 200809L
#include <ctype.h>
#include <locale.h>
#include <math.h>
#include <netcdf.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define MAXVAR 64     /* variables per output list */
#define MAXPT 256     /* output points, and runup gauges */
#define NAMELEN 64
#define PATHLEN 512
#define MAXMEAN 1024  /* times read from a tsmean file */
#define EPS 1e-6      /* seconds: output times closer than this count as equal */
#define PI 3.14159265358979323846

enum { MSG_ERROR = 0, MSG_WARNING = 1, MSG_INFO = 2 };   /* the callback's message codes */

/* Output quantities with a name the stand-in knows: the first eight have values (node_value and
 * point_value), the others are written as 0 and only lend their units. */
enum { Q_ZB, Q_ZS, Q_HH, Q_H, Q_GWLEVEL, Q_ZS0, Q_XZ, Q_YZ };
static const struct { const char *name, *units; } quantity[] = {
    {"zb", "m"}, {"zs", "m"}, {"hh", "m"}, {"H", "m"}, {"gwlevel", "m"}, {"zs0", "m"},
    {"xz", "m"}, {"yz", "m"}, {"sedero", "m"}, {"structdepth", "m"}, {"uu", "m/s"},
    {"ue", "m/s"}, {"u", "m/s"}, {"qx", "m2/s"}, {"Subg", "m2/s"},
};
#define NQUANTITY ((int)(sizeof quantity / sizeof quantity[0]))

typedef struct {
    int n;
    char name[MAXVAR][NAMELEN];
    int q[MAXVAR];        /* index in quantity[], -1 if unknown */
    int id[MAXVAR][4];    /* netCDF ids; mean output uses _mean, _min, _max, _var */
} VarList;

typedef void (*LogCallback)(int *code, const char *message, int *len);

static LogCallback callback;
static FILE *msgfile[3];   /* XBError.txt, XBWarning.txt, XBLog.txt, by message code */
static int logging;        /* the message files are written between init and finalize */

static struct {
    int ready;             /* init succeeded and finalize has not run */
    /* params.txt */
    int nx, ny, posdwn, morphology, tideloc;
    double tstart, tstop, tintg, tintp, tintm, morfac, zs0;
    char xfile[PATHLEN], depfile[PATHLEN], zs0file[PATHLEN], bcfile[PATHLEN], tsmean[PATHLEN];
    VarList global, mean, point;
    double outx[MAXPT], rugx[MAXPT];
    int nout, nrug;
    /* input data */
    double *x, *zb;        /* nx+1 nodes */
    double *tidet, *tidez;
    int ntide;
    double hm0, tp;
    /* points in file order: output points (type 0), then runup gauges (type 1) */
    int npt, pttype[MAXPT], ptnode[MAXPT];
    /* run */
    double t;
    long step;
    double *tg, *tpt, *tm;  /* global, point and mean output times */
    int ng, np, nm, nextg, nextp, nextm;
    int ncid, ncopen, tgid, tpid, tmid;
    double *buf;
} S;

/* ---------------------------------------------------------------- messages */

static void write_message(int f, const char *text)
{
    static const char *const name[3] = {"XBError.txt", "XBWarning.txt", "XBLog.txt"};
    if (!msgfile[f]) msgfile[f] = fopen(name[f], "w");
    if (msgfile[f]) {
        fprintf(msgfile[f], "%s\n", text);
        fflush(msgfile[f]);
    }
}

static void message(int code, const char *fmt, ...)
{
    char text[1024];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(text, sizeof text, fmt, ap);
    va_end(ap);

    if (logging) {   /* every message goes to XBLog.txt, warnings and errors also to their own file */
        write_message(MSG_INFO, text);
        if (code != MSG_INFO) write_message(code, text);
    }
    if (callback) {
        int len = (int)strlen(text);   /* the C# side cuts the message at len */
        callback(&code, text, &len);
    }
}

/* ---------------------------------------------------------------- input */

static char *trim(char *s)
{
    while (isspace((unsigned char)*s)) s++;
    char *e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = '\0';
    return s;
}

/* The next line that is not blank once its comment (from '%') is removed, trimmed; NULL at end. */
static char *next_line(FILE *f, char *line, int size)
{
    while (fgets(line, size, f)) {
        char *c = strchr(line, '%');
        if (c) *c = '\0';
        char *s = trim(line);
        if (*s) return s;
    }
    return NULL;
}

/* Up to max numbers from the start of s. A comma counts as the decimal sign: the tide time column
 * and the runup gauge x are written in the user's culture. */
static int numbers(char *s, double *v, int max)
{
    int n = 0;
    char *end;
    for (char *c = s; *c; c++)
        if (*c == ',') *c = '.';
    while (n < max) {
        double d = strtod(s, &end);
        if (end == s) break;
        v[n++] = d;
        s = end;
    }
    return n;
}

static int quantity_of(const char *name)
{
    for (int i = 0; i < NQUANTITY; i++)
        if (!strcmp(name, quantity[i].name)) return i;
    return -1;
}

static void add_name(VarList *list, const char *name)
{
    for (int i = 0; i < list->n; i++)
        if (!strcmp(list->name[i], name)) return;
    if (list->n == MAXVAR) {
        message(MSG_WARNING, "More than %d output variables; %s is left out", MAXVAR, name);
        return;
    }
    snprintf(list->name[list->n], NAMELEN, "%s", name);
    list->q[list->n++] = quantity_of(name);
}

/* List keys of params.txt: the value is a count of lines that follow. */
static void read_list(FILE *f, const char *key, int n)
{
    char line[1024], name[NAMELEN], *s;
    double v;
    for (int i = 0; i < n; i++) {
        if (!(s = next_line(f, line, sizeof line))) {
            message(MSG_WARNING, "params.txt ends inside the %s list", key);
            return;
        }
        if (!strcasecmp(key, "npoints") || !strcasecmp(key, "nrugauge")) {
            int rug = !strcasecmp(key, "nrugauge");
            int *count = rug ? &S.nrug : &S.nout;
            if (numbers(s, &v, 1) == 1 && *count < MAXPT) (rug ? S.rugx : S.outx)[(*count)++] = v;
            else message(MSG_WARNING, "Point \"%s\" of %s ignored", s, key);
        } else {
            sscanf(s, "%63s", name);
            add_name(!strcasecmp(key, "nglobalvar") ? &S.global
                     : !strcasecmp(key, "nmeanvar") ? &S.mean : &S.point, name);
        }
    }
}

static int read_params(void)
{
    static const struct { const char *key; char type; void *p; } keys[] = {
        {"nx", 'i', &S.nx}, {"ny", 'i', &S.ny}, {"posdwn", 'i', &S.posdwn},
        {"morphology", 'i', &S.morphology}, {"tideloc", 'i', &S.tideloc},
        {"tstart", 'd', &S.tstart}, {"tstop", 'd', &S.tstop}, {"tintg", 'd', &S.tintg},
        {"tintp", 'd', &S.tintp}, {"tintm", 'd', &S.tintm}, {"morfac", 'd', &S.morfac},
        {"zs0", 'd', &S.zs0}, {"xfile", 's', S.xfile}, {"depfile", 's', S.depfile},
        {"zs0file", 's', S.zs0file}, {"bcfile", 's', S.bcfile}, {"tsmean", 's', S.tsmean},
    };
    static const char *const lists[] = {"nglobalvar", "nmeanvar", "npointvar", "npoints", "nrugauge"};
    char line[1024], *s;
    FILE *f = fopen("params.txt", "r");
    if (!f) {
        message(MSG_ERROR, "Cannot open params.txt in the working directory");
        return 0;
    }
    while ((s = next_line(f, line, sizeof line))) {
        char *eq = strchr(s, '=');
        if (!eq) continue;
        *eq = '\0';
        char *key = trim(s), *value = trim(eq + 1);
        for (size_t i = 0; i < sizeof keys / sizeof keys[0]; i++) {
            if (strcasecmp(key, keys[i].key)) continue;
            if (keys[i].type == 'i') *(int *)keys[i].p = (int)strtod(value, NULL);
            else if (keys[i].type == 'd') *(double *)keys[i].p = strtod(value, NULL);
            else snprintf((char *)keys[i].p, PATHLEN, "%s", value);
        }
        for (size_t i = 0; i < sizeof lists / sizeof lists[0]; i++)
            if (!strcasecmp(key, lists[i])) read_list(f, lists[i], (int)strtod(value, NULL));
    }
    fclose(f);
    return 1;
}

/* Exactly n numbers from a whitespace-separated file, in a new array; NULL on failure. */
static double *read_values(const char *key, const char *name, int n)
{
    FILE *f = *name ? fopen(name, "r") : NULL;
    if (!f) {
        message(MSG_ERROR, "Cannot open %s \"%s\"", key, name);
        return NULL;
    }
    double *v = malloc(n * sizeof *v);
    int i = 0;
    while (v && i < n && fscanf(f, "%lf", &v[i]) == 1) i++;
    fclose(f);
    if (i < n) {
        message(MSG_ERROR, "%s \"%s\" holds %d values, nx+1 = %d needed", key, name, i, n);
        free(v);
        return NULL;
    }
    return v;
}

static int read_grid(void)
{
    if (S.nx < 1) {
        message(MSG_ERROR, "params.txt gives no grid: nx = %d", S.nx);
        return 0;
    }
    if (S.ny != 0) message(MSG_WARNING, "ny = %d: the stand-in is 1D and reads one row", S.ny);
    if (!(S.x = read_values("xfile", S.xfile, S.nx + 1))) return 0;
    if (!(S.zb = read_values("depfile", S.depfile, S.nx + 1))) return 0;
    if (S.posdwn == 1)   /* depths positive down: the bed level is minus the depth */
        for (int i = 0; i <= S.nx; i++) S.zb[i] = -S.zb[i];
    return 1;
}

/* zs0file: rows of time, offshore level (then other locations, ignored). */
static int read_tide(void)
{
    if (S.tideloc < 1) return 1;   /* constant zs0 */
    char line[1024], *s;
    double v[2];
    FILE *f = fopen(S.zs0file, "r");
    if (!f) {
        message(MSG_ERROR, "Cannot open zs0file \"%s\"", S.zs0file);
        return 0;
    }
    for (int cap = 0; (s = next_line(f, line, sizeof line));) {
        if (numbers(s, v, 2) < 2) continue;
        if (S.ntide == cap) {
            cap = cap ? 2 * cap : 64;
            S.tidet = realloc(S.tidet, cap * sizeof *S.tidet);
            S.tidez = realloc(S.tidez, cap * sizeof *S.tidez);
        }
        S.tidet[S.ntide] = v[0];
        S.tidez[S.ntide++] = v[1];
    }
    fclose(f);
    if (!S.ntide) message(MSG_ERROR, "zs0file \"%s\" holds no rows", S.zs0file);
    return S.ntide > 0;
}

/* Hm0 and Tp from the wave boundary file; a FILELIST names the file in its first row. */
static void read_waves(void)
{
    char line[1024], name[PATHLEN], *s;
    double v[2], duration, dtbc;
    FILE *f = *S.bcfile ? fopen(S.bcfile, "r") : NULL;
    if (!f) {
        message(MSG_WARNING, "No wave boundary file \"%s\": Hm0 = 0, Tp = %g s", S.bcfile, S.tp);
        return;
    }
    s = next_line(f, line, sizeof line);
    if (s && !strcasecmp(s, "FILELIST")) {
        s = next_line(f, line, sizeof line);
        fclose(f);
        f = s && sscanf(s, "%lf %lf %511s", &duration, &dtbc, name) == 3 ? fopen(name, "r") : NULL;
        if (!f) {
            message(MSG_WARNING, "Cannot read the first wave file listed in \"%s\"", S.bcfile);
            return;
        }
        s = next_line(f, line, sizeof line);
    }
    for (; s; s = next_line(f, line, sizeof line)) {
        char *eq = strchr(s, '=');
        if (!eq) continue;
        *eq = '\0';
        char *key = trim(s);
        int n = numbers(eq + 1, v, 2);
        if (n && !strcasecmp(key, "Hm0")) S.hm0 = n == 2 ? hypot(v[0], v[1]) : v[0];
        else if (n && v[0] > 0 && !strcasecmp(key, "fp")) S.tp = 1 / v[0];
        else if (n && v[0] > 0 && !strcasecmp(key, "Tp")) S.tp = v[0];
    }
    fclose(f);
}

/* ---------------------------------------------------------------- output times and points */

/* from (if first), from+step, ... up to stop, ending exactly on stop. */
static int make_times(double **out, double from, double step, double stop, int first)
{
    int n = (int)floor((stop - from) / step + 1e-9), k = 0;
    double *t = malloc((n + 2) * sizeof *t);
    for (int i = first ? 0 : 1; i <= n; i++) t[k++] = from + i * step;
    if (k == 0 || stop - t[k - 1] > EPS) t[k++] = stop;
    *out = t;
    return k;
}

static int nearest_node(double x)
{
    int best = 0;
    for (int i = 1; i <= S.nx; i++)
        if (fabs(S.x[i] - x) < fabs(S.x[best] - x)) best = i;
    return best;
}

static int make_schedule(void)
{
    if (!(S.tstop > S.tstart)) {
        message(MSG_ERROR, "tstop (%g s) must be after tstart (%g s)", S.tstop, S.tstart);
        return 0;
    }
    if (!(S.tintg > 0)) S.tintg = 1;
    if (!(S.tintp > 0)) S.tintp = S.tintg;
    if (!(S.tintm > 0)) S.tintm = S.tstop - S.tstart;
    S.ng = make_times(&S.tg, S.tstart, S.tintg, S.tstop, 1);
    S.np = make_times(&S.tpt, S.tstart, S.tintp, S.tstop, 1);
    if (S.mean.n && *S.tsmean) {
        /* listed times inside (tstart, tstop], then tstop itself if the list stops short */
        char line[1024], *s;
        double v;
        FILE *f = fopen(S.tsmean, "r");
        if (!f) message(MSG_WARNING, "Cannot open tsmean \"%s\"", S.tsmean);
        S.tm = malloc((MAXMEAN + 1) * sizeof *S.tm);
        while (f && S.nm < MAXMEAN && (s = next_line(f, line, sizeof line)))
            if (numbers(s, &v, 1) && v > S.tstart + EPS && v < S.tstop + EPS
                && (!S.nm || v > S.tm[S.nm - 1] + EPS)) S.tm[S.nm++] = v;
        if (f) fclose(f);
        if (!S.nm || S.tstop - S.tm[S.nm - 1] > EPS) S.tm[S.nm++] = S.tstop;
    } else if (S.mean.n) {
        S.nm = make_times(&S.tm, S.tstart, S.tintm, S.tstop, 0);
    }
    for (int i = 0; i < S.nout; i++) {
        S.pttype[S.npt] = 0;
        S.ptnode[S.npt++] = nearest_node(S.outx[i]);
    }
    for (int i = 0; i < S.nrug && S.npt < MAXPT; i++) {
        S.pttype[S.npt] = 1;
        S.ptnode[S.npt++] = nearest_node(S.rugx[i]);
    }
    /* the reader needs a points dimension even without points; type -1 is ignored by every view */
    if (!S.npt) S.pttype[S.npt++] = -1;
    return 1;
}

/* ---------------------------------------------------------------- state, a function of t only */

static double tide(double t)
{
    if (!S.ntide) return S.zs0;
    if (t <= S.tidet[0]) return S.tidez[0];
    for (int i = 1; i < S.ntide; i++)
        if (t <= S.tidet[i]) {
            double dt = S.tidet[i] - S.tidet[i - 1];
            return dt > 0 ? S.tidez[i - 1] + (t - S.tidet[i - 1]) / dt * (S.tidez[i] - S.tidez[i - 1])
                          : S.tidez[i];
        }
    return S.tidez[S.ntide - 1];
}

static double node_value(int q, int i, double zs0)
{
    double zb = S.zb[i];
    switch (q) {
    case Q_ZB: return zb;
    case Q_ZS: return fmax(zs0, zb);
    case Q_HH: return fmax(zs0, zb) - zb;
    case Q_H: return zs0 > zb ? S.hm0 / sqrt(2.0) : 0;
    case Q_GWLEVEL: return fmin(zs0, zb);
    case Q_ZS0: return zs0;
    default: return 0;   /* no physics: every other quantity is 0 */
    }
}

/* The runup level oscillates around the tide with the wave period, so that the runup series has
 * the local maxima the Z2% statistics look for. */
static double runup_level(double t)
{
    return tide(t) + fmax(S.hm0 / 2, 0.05) * sin(2 * PI * (t - S.tstart) / S.tp);
}

/* x of the first crossing of the bed with level eta, seen from node `from` landward (the gauge
 * is placed at x[0] by the model). */
static double shoreline(double eta, int from)
{
    if (S.zb[from] >= eta) return S.x[from];
    for (int i = from; i < S.nx; i++)
        if (S.zb[i + 1] >= eta)   /* here zb[i] < eta <= zb[i+1] */
            return S.x[i] + (eta - S.zb[i]) / (S.zb[i + 1] - S.zb[i]) * (S.x[i + 1] - S.x[i]);
    return S.x[S.nx];
}

/* An output point takes the field at its nearest node; a runup gauge is at the shoreline. */
static double point_value(int q, int p, double t)
{
    int node = S.ptnode[p];
    if (S.pttype[p] == 1) {
        double eta = runup_level(t), xz = shoreline(eta, node);
        if (q == Q_XZ) return xz;
        if (q == Q_ZS) return eta;
        node = nearest_node(xz);   /* any other quantity: at the node nearest to the shoreline */
    }
    if (q == Q_XZ) return S.x[node];
    if (q == Q_YZ) return 0;
    return node_value(q, node, tide(t));
}

/* ---------------------------------------------------------------- xboutput.nc */

#define TRY(call) do { if (status == NC_NOERR) status = (call); } while (0)

static int def_var(const char *name, int ndims, const int *dims, const char *units, int *id)
{
    int status = nc_def_var(S.ncid, name, NC_DOUBLE, ndims, dims, id);
    TRY(nc_put_att_text(S.ncid, *id, "units", strlen(units), units));
    return status;
}

static const char *units_of(int q)
{
    return q >= 0 ? quantity[q].units : "-";
}

static int create_output(void)
{
    static const char *const stat[4] = {"mean", "min", "max", "var"};
    static const char *const source = "plain stand-in for the XBeach engine (not the engine)";
    int n = S.nx + 1, dx, dy, dg, dm = -1, dp, dpt, status = NC_NOERR;
    char name[NAMELEN + 8];
    double *types = malloc(S.npt * sizeof *types), y = 0;

    TRY(nc_create("xboutput.nc", NC_CLOBBER | NC_64BIT_OFFSET, &S.ncid));
    if (status == NC_NOERR) S.ncopen = 1;
    TRY(nc_put_att_text(S.ncid, NC_GLOBAL, "source", strlen(source), source));
    TRY(nc_def_dim(S.ncid, "globalx", n, &dx));
    TRY(nc_def_dim(S.ncid, "globaly", 1, &dy));
    TRY(nc_def_dim(S.ncid, "globaltime", S.ng, &dg));
    if (S.nm) TRY(nc_def_dim(S.ncid, "meantime", S.nm, &dm));
    TRY(nc_def_dim(S.ncid, "pointtime", S.np, &dp));
    TRY(nc_def_dim(S.ncid, "points", S.npt, &dpt));

    /* every data variable has its time dimension first, then globaly, globalx */
    int gdims[3] = {dg, dy, dx}, mdims[3] = {dm, dy, dx}, pdims[2] = {dp, dpt};
    int xid = -1, yid = -1, typeid = -1;
    TRY(def_var("globalx", 1, &dx, "m", &xid));
    TRY(def_var("globaly", 1, &dy, "m", &yid));
    TRY(def_var("globaltime", 1, &dg, "s", &S.tgid));
    if (S.nm) TRY(def_var("meantime", 1, &dm, "s", &S.tmid));
    TRY(def_var("pointtime", 1, &dp, "s", &S.tpid));
    TRY(def_var("pointtypes", 1, &dpt, "-", &typeid));
    for (int v = 0; v < S.point.n; v++) {
        snprintf(name, sizeof name, "point_%s", S.point.name[v]);
        TRY(def_var(name, 2, pdims, units_of(S.point.q[v]), &S.point.id[v][0]));
    }
    for (int v = 0; v < S.global.n; v++)
        TRY(def_var(S.global.name[v], 3, gdims, units_of(S.global.q[v]), &S.global.id[v][0]));
    for (int v = 0; v < S.mean.n; v++)
        for (int k = 0; k < 4; k++) {
            snprintf(name, sizeof name, "%s_%s", S.mean.name[v], stat[k]);
            TRY(def_var(name, 3, mdims, units_of(S.mean.q[v]), &S.mean.id[v][k]));
        }
    TRY(nc_enddef(S.ncid));

    for (int p = 0; p < S.npt; p++) types[p] = S.pttype[p];
    TRY(nc_put_var_double(S.ncid, xid, S.x));
    TRY(nc_put_var_double(S.ncid, yid, &y));
    TRY(nc_put_var_double(S.ncid, typeid, types));
    free(types);
    if (status != NC_NOERR) message(MSG_ERROR, "Cannot write xboutput.nc: %s", nc_strerror(status));
    return status == NC_NOERR;
}

static int write_global(int k)
{
    int status = NC_NOERR, n = S.nx + 1;
    double t = S.tg[k], zs0 = tide(t);
    size_t start[3] = {(size_t)k, 0, 0}, count[3] = {1, 1, (size_t)n};
    for (int v = 0; v < S.global.n; v++) {
        for (int i = 0; i < n; i++) S.buf[i] = node_value(S.global.q[v], i, zs0);
        TRY(nc_put_vara_double(S.ncid, S.global.id[v][0], start, count, S.buf));
    }
    TRY(nc_put_var1_double(S.ncid, S.tgid, start, &t));
    return status;
}

static int write_point(int k)
{
    int status = NC_NOERR;
    double t = S.tpt[k];
    size_t start[2] = {(size_t)k, 0}, count[2] = {1, (size_t)S.npt};
    for (int v = 0; v < S.point.n; v++) {
        for (int p = 0; p < S.npt; p++) S.buf[p] = point_value(S.point.q[v], p, t);
        TRY(nc_put_vara_double(S.ncid, S.point.id[v][0], start, count, S.buf));
    }
    TRY(nc_put_var1_double(S.ncid, S.tpid, start, &t));
    return status;
}

/* Mean record k: statistics over the window (previous mean time, tm[k]] (the first window
 * includes tstart), sampled every tintg like the steps of the run and at tm[k] itself. */
static int write_mean(int k)
{
    int status = NC_NOERR, n = S.nx + 1;
    double a = k ? S.tm[k - 1] : S.tstart, b = S.tm[k];
    double *mean = S.buf, *min = mean + n, *max = min + n, *var = max + n;
    size_t start[3] = {(size_t)k, 0, 0}, count[3] = {1, 1, (size_t)n};
    for (int v = 0; v < S.mean.n; v++) {
        int samples = 0;
        for (int i = 0; i < n; i++) mean[i] = var[i] = 0, min[i] = HUGE_VAL, max[i] = -HUGE_VAL;
        for (long j = k ? 1 : 0;; j++) {
            double s = fmin(a + j * S.tintg, b), zs0 = tide(s);
            for (int i = 0; i < n; i++) {
                double z = node_value(S.mean.q[v], i, zs0);
                mean[i] += z, var[i] += z * z, min[i] = fmin(min[i], z), max[i] = fmax(max[i], z);
            }
            samples++;
            if (s >= b) break;
        }
        for (int i = 0; i < n; i++) {
            mean[i] /= samples;
            var[i] = fmax(0, var[i] / samples - mean[i] * mean[i]);
        }
        for (int s = 0; s < 4; s++)
            TRY(nc_put_vara_double(S.ncid, S.mean.id[v][s], start, count, S.buf + s * n));
    }
    TRY(nc_put_var1_double(S.ncid, S.tmid, start, &b));
    return status;
}

/* ---------------------------------------------------------------- entry points */

static void release(void)
{
    if (S.ncopen) nc_close(S.ncid);
    free(S.x), free(S.zb), free(S.tidet), free(S.tidez);
    free(S.tg), free(S.tpt), free(S.tm), free(S.buf);
    memset(&S, 0, sizeof S);
}

static void close_messages(void)
{
    for (int f = 0; f < 3; f++)
        if (msgfile[f]) fclose(msgfile[f]), msgfile[f] = NULL;
    logging = 0;
}

void assignlogdelegate(LogCallback cb)
{
    callback = cb;
}

/* Writes every global, point and mean record that is due by the current time. */
int outputext(void)
{
    int status = NC_NOERR;
    if (!S.ready) return -1;
    while (status == NC_NOERR && S.nextg < S.ng && S.tg[S.nextg] <= S.t + EPS) status = write_global(S.nextg++);
    while (status == NC_NOERR && S.nextp < S.np && S.tpt[S.nextp] <= S.t + EPS) status = write_point(S.nextp++);
    while (status == NC_NOERR && S.nextm < S.nm && S.tm[S.nextm] <= S.t + EPS) status = write_mean(S.nextm++);
    TRY(nc_sync(S.ncid));
    if (status != NC_NOERR) message(MSG_ERROR, "Cannot write xboutput.nc at t = %g s: %s", S.t, nc_strerror(status));
    return status == NC_NOERR ? 0 : -1;
}

int init(void)
{
    close_messages();
    release();                    /* a run that was not finalised */
    logging = 1;
    S.posdwn = 1;                 /* XBeach's defaults where params.txt is silent */
    S.morfac = 1;
    S.tstop = 2000;
    S.tintg = 1;
    S.tintp = S.tintm = -1;       /* resolved in make_schedule */
    S.hm0 = 0;
    S.tp = 10;
    /* point output always holds the positions and the level; npointvar names come after them */
    add_name(&S.point, "xz"), add_name(&S.point, "yz"), add_name(&S.point, "zs");

    /* numbers in the input files use a decimal point, whatever the host's locale */
    locale_t c = newlocale(LC_NUMERIC_MASK, "C", (locale_t)0), old = c ? uselocale(c) : (locale_t)0;
    int ok = read_params() && read_grid() && read_tide();
    if (ok) {
        read_waves();
        if (!S.global.n) add_name(&S.global, "zb"), add_name(&S.global, "zs");
        ok = make_schedule();
    }
    if (ok) {
        int n = S.nx + 1 > MAXPT ? S.nx + 1 : MAXPT;
        S.buf = malloc(4 * n * sizeof *S.buf);
        ok = S.buf && create_output();
    }
    if (ok)
        message(MSG_INFO, "XBeach stand-in (not the XBeach engine): %d nodes, t = %g..%g s, tintg %g s, "
                "%s, Hm0 %g m, Tp %g s; %d global, %d mean, %d point variables, %d points, %d runup gauges",
                S.nx + 1, S.tstart, S.tstop, S.tintg, S.ntide ? "tide from zs0file" : "constant zs0",
                S.hm0, S.tp, S.global.n, S.mean.n, S.point.n, S.nout, S.nrug);
    if (c) uselocale(old), freelocale(c);

    if (!ok) {
        message(MSG_ERROR, "XBeach stand-in: initialisation failed");
        release();                /* t and tstop are now answered with NaN */
        return -1;
    }
    S.ready = 1;
    S.t = S.tstart;
    return outputext();           /* the records due at tstart */
}

int executestep(void)
{
    if (!S.ready) return -1;
    double t = S.tstart + ++S.step * S.tintg;
    /* land exactly on tstop once; afterwards time keeps advancing, so a caller waiting for a
     * later stop time still gets there */
    if (S.t < S.tstop && t > S.tstop - EPS) t = S.tstop;
    S.t = t;
    return 0;
}

int finalize(void)
{
    if (S.ready) message(MSG_INFO, "XBeach stand-in: finished at t = %g s", S.t);
    release();
    close_messages();
    callback = NULL;              /* XBeachApi drops its delegate right after this call */
    return 0;
}

/* Parameter names arrive with their length; compared case-insensitively. */
static int is(const char *name, int len, const char *key)
{
    size_t n = strnlen(name, len > 0 ? (size_t)len : 0);
    return n == strlen(key) && !strncasecmp(name, key, n);
}

int getdoubleparameter(const char *name, double *value, int len)
{
    if (is(name, len, "t")) *value = S.ready ? S.t : NAN;
    else if (is(name, len, "tstop")) *value = S.ready ? S.tstop : NAN;
    else if (is(name, len, "tstart")) *value = S.tstart;
    else if (is(name, len, "morfac")) *value = S.morfac;
    else if (is(name, len, "tintg")) *value = S.tintg;
    else return -1;
    return 0;
}

int getintparameter(const char *name, int *value, int len)
{
    if (is(name, len, "morphology")) *value = S.morphology;
    else if (is(name, len, "nx")) *value = S.nx;
    else if (is(name, len, "ny")) *value = S.ny;
    else return -1;
    return 0;
}
