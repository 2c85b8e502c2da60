#!/usr/bin/env python3
# Generator of the gdal.dll/geos_c.dll Wine bridge: thunks for exactly the DllImports that 005 declares.
"""Reads 005's own [DllImport("gdal" | "geos_c")] declarations and writes, per library, a .spec (the PE
exports), a PE C file (each export packs its arguments into slots and makes a Wine unix call) and a Unix C
file (the table __wine_unix_call_funcs whose entries call Debian's libgdal.so.32 / libgeos_c.so.1).

usage: gen.py <005 src folder> <out folder> [<preprocessed gdal headers> <preprocessed geos header>]

The headers are only read to find C `long` pointers (32 bits on Windows, 64 on Linux) among the
declared functions; scalar longs need nothing more than the sign/zero extension every slot gets.
"""
import glob
import os
import re
import sys

# Handle structs/classes that cross as one pointer (SafeHandles and readonly structs around an IntPtr).
POINTER_TYPES = re.compile(r'^(\w+H|\w+Handle|VSILFILE|VSIDIR|GDALInfoOptions|GDALInfoOptionsForBinary|'
                           r'SpatialReference|CoordinateTransformation|CoordinateTransformationOptions|'
                           r'TpsTransformer|IntPtr|nint|nuint|UIntPtr)$')
SCALARS = {
    'int': 'int32_t', 'Int32': 'int32_t', 'uint': 'uint32_t', 'UInt32': 'uint32_t',
    'long': 'int64_t', 'Int64': 'int64_t', 'ulong': 'uint64_t', 'UInt64': 'uint64_t',
    'short': 'int16_t', 'Int16': 'int16_t', 'ushort': 'uint16_t', 'UInt16': 'uint16_t',
    'byte': 'uint8_t', 'Byte': 'uint8_t', 'sbyte': 'int8_t', 'char': 'uint8_t', 'bool': 'int32_t',
    'double': 'double', 'Double': 'double', 'float': 'float', 'Single': 'float',
}
# File-name arguments: Windows paths in, Unix paths to GDAL.
PATH_PARAMS = {'pszFilename', 'pszPathname', 'pszDirname', 'pszPath', 'pszSource', 'pszTarget'}
# String lists of file names: each entry converted as a file name (the PROJ search paths).
PATH_LISTS = {'OSRSetPROJSearchPaths'}
# Config option values: converted when they are absolute Windows paths (GDAL_DATA, OSM_CONFIG_FILE ...).
CONFIG_SETTERS = {'CPLSetConfigOption', 'CPLSetThreadLocalConfigOption'}
# Results holding Unix file names, handed back as Windows paths.
PATH_RESULT = {'CPLGetConfigOption': 'str', 'CPLGetThreadLocalConfigOption': 'str', 'OSRGetPROJSearchPaths': 'list'}
# MSVC-decorated C++ entry points (x64 only) and their Itanium names in libgdal.so.
MANGLED = {
    '?OGRCreateFromShapeBin@@YAHPEAEPEAPEAVOGRGeometry@@H@Z': '_Z21OGRCreateFromShapeBinPhPP11OGRGeometryi',
    '?OGRWriteToShapeBin@@YAHPEBVOGRGeometry@@PEAPEAEPEAH@Z': '_Z18OGRWriteToShapeBinPK11OGRGeometryPPhPi',
}

DECL = re.compile(r'\[(?:DllImport|LibraryImport)\(([^)]*)\)\]\s*(?:\[[^\]]*\]\s*)*'
                  r'((?:(?:public|internal|private|static|extern|unsafe|partial)\s+)+)'
                  r'([\w\.\*\[\]<>]+)\s+(\w+)\s*\(([^)]*)\)\s*;', re.S)


def read_sources(src):
    files = sorted(glob.glob(os.path.join(src, '**', '*.cs'), recursive=True))
    texts = []
    for f in files:
        t = open(f, encoding='utf-8-sig').read()
        t = re.sub(r'/\*.*?\*/', '', t, flags=re.S)
        t = re.sub(r'//[^\n]*', '', t)
        texts.append(t)
    return texts


def enums_and_consts(texts):
    enums, consts = {}, {}
    for t in texts:
        for m in re.finditer(r'\benum\s+(\w+)\s*(?::\s*(\w+))?', t):
            enums[m.group(1)] = SCALARS.get(m.group(2) or 'int', 'int32_t')
        for m in re.finditer(r'\bconst\s+string\s+(\w+)\s*=\s*"([^"]*)"', t):
            consts.setdefault(m.group(1), set()).add(m.group(2))
        for m in re.finditer(r'\bdelegate\s+[\w\*]+\s+(\w+)\s*\(', t):
            enums.setdefault('delegate:' + m.group(1), 'delegate')
    return enums, consts


class Param:
    def __init__(self, text):
        text = re.sub(r'^\s*(\[[^\]]*\]\s*)*', '', text).strip()
        words = text.split()
        self.name = words[-1]
        mods = [w for w in words[:-1] if w in ('out', 'ref', 'in', 'params')]
        self.cs = ' '.join(w for w in words[:-1] if w not in mods)
        self.byref = bool(mods)
        base = self.cs.split('.')[-1]
        self.base = base.rstrip('*[]')
        self.indirect = self.byref or base.endswith('*') or base.endswith(']')


def classify(cs_type, indirect, enums):
    """C type of a slot on the PE side: a scalar type, 'void *' or 'delegate'."""
    if indirect:
        return 'void *'
    base = cs_type.split('.')[-1]
    if base in SCALARS:
        return SCALARS[base]
    if 'delegate:' + base in enums:
        return 'delegate'
    if base in enums:
        return enums[base]
    if POINTER_TYPES.match(base):
        return 'void *'
    raise SystemExit('gen.py: no mapping for C# type %r' % cs_type)


def parse(src):
    texts = read_sources(src)
    # enums of the signatures may live in 003 (LibGo), which 005 references
    enums, consts = enums_and_consts(texts + read_sources(os.path.join(src, '..', '..', 'QUARONEX.LibGo', 'src')))
    libs = {'gdal': {}, 'geos_c': {}}
    for t in texts:
        for m in DECL.finditer(t):
            args = m.group(1)
            libexpr = args.split(',')[0].strip()
            lib = libexpr.strip('"') if libexpr.startswith('"') else next(iter(consts.get(libexpr, {''})))
            if lib not in libs:
                continue
            ep = re.search(r'EntryPoint\s*=\s*"([^"]*)"', args)
            entry = ep.group(1) if ep else m.group(4)
            if entry.startswith('?') and entry not in MANGLED:
                continue  # a 32-bit decorated name: never bound in an x64 process
            params = [Param(p) for p in m.group(5).split(',') if p.strip()]
            if any(p.base == 'LinuxVSIStatBufL' for p in params):
                continue  # 005 takes the Windows stat layout off Linux; that overload gets the export
            ret = m.group(3)
            libs[lib][entry] = (ret, params)
    return libs, enums


def header_long_pointers(pp_file, names):
    """Indexes of parameters that are C `long *` / `unsigned long *` in the headers, per function."""
    found = {}
    if not pp_file or not os.path.exists(pp_file):
        return found
    t = open(pp_file).read()
    t = re.sub(r'__attribute__\s*\(\((?:[^()]|\([^()]*\))*\)\)', '', t)
    for n in names:
        m = re.search(r'[^;{}]*\b' + re.escape(n) + r'\s*\(([^;{}]*?)\)\s*;', t)
        if not m:
            continue
        for i, p in enumerate(m.group(1).split(',')):
            if re.search(r'(?<!long )\blong\s*\*', p) and 'long long' not in p:
                found.setdefault(n, set()).add(i)
    return found


def c_ident(entry):
    return MANGLED.get(entry, entry)


def spec_type(ctype):
    return {'double': 'double', 'float': 'float', 'int64_t': 'int64', 'uint64_t': 'int64',
            'void *': 'ptr', 'delegate': 'ptr'}.get(ctype, 'long')


def slot_member(ctype):
    if ctype == 'double':
        return 'd'
    if ctype == 'float':
        return 'f'
    if ctype in ('void *', 'delegate'):
        return 'p'
    return 'u' if ctype.startswith('u') else 'i'


def generate(lib, funcs, enums, long_ptrs, out):
    geos = lib == 'geos_c'
    names = sorted(funcs)
    spec, pe, ux = [], [], []
    pe.append('/* Generated by gen.py from 005\'s DllImports: PE side of %s.dll (do not edit). */' % lib)
    pe.append('#include "pe_common.h"\n')
    ux.append('/* Generated by gen.py from 005\'s DllImports: Unix side of %s.dll (do not edit). */' % lib)
    ux.append('#define BRIDGE_%s 1' % ('GEOS' if geos else 'GDAL'))
    ux.append('#include "unix_common.h"\n')
    table = []
    for idx, entry in enumerate(names):
        ret, params = funcs[entry]
        sym = c_ident(entry)
        cname = re.sub(r'\W', '_', entry.strip('?'))
        rbase = ret.split('.')[-1]
        rtype = 'void' if rbase == 'void' else classify(ret, rbase.endswith('*'), enums)
        ptypes = [classify(p.cs, p.indirect, enums) for p in params]
        # --- spec
        spec.append('@ cdecl %s(%s) bridge_%s' % (entry, ' '.join(spec_type(t) for t in ptypes), cname))
        # --- PE side
        pe_ret = {'uint8_t': 'uint32_t', 'int8_t': 'int32_t', 'uint16_t': 'uint32_t', 'int16_t': 'int32_t',
                  'delegate': 'void *'}.get(rtype, rtype)
        sig = ', '.join('%s a%d' % ('void *' if t == 'delegate' else t, i) for i, t in enumerate(ptypes)) or 'void'
        body = ['    bslot s[2 + %d];' % max(len(params), 1), '    s[0].u = 0; s[1].p = NULL;']
        post = []
        for i, (p, t) in enumerate(zip(params, ptypes)):
            if p.base == 'byte' and p.indirect and p.name in PATH_PARAMS:
                body.append('    char *c%d = bridge_to_unix((const char *)a%d, 0); s[%d].p = c%d ? c%d : (void *)a%d;' % (i, i, 2 + i, i, i, i))
                post.append('    bridge_free(c%d);' % i)
            elif p.base == 'byte' and p.indirect and entry in CONFIG_SETTERS and p.name == 'pszValue':
                body.append('    char *c%d = bridge_to_unix((const char *)a%d, 1); s[%d].p = c%d ? c%d : (void *)a%d;' % (i, i, 2 + i, i, i, i))
                post.append('    bridge_free(c%d);' % i)
            elif p.indirect and entry in PATH_LISTS:
                body.append('    char **c%d = bridge_list_to_unix((char **)a%d); s[%d].p = c%d;' % (i, i, 2 + i, i))
                post.append('    bridge_free_list(c%d);' % i)
            elif p.base == 'GDALRasterIOExtraArg':
                # progress callbacks cannot run on the Unix side: a copy without one
                body.append('    bridge_extra_arg x%d; s[%d].p = bridge_extra_arg_copy(&x%d, a%d);' % (i, 2 + i, i, i))
            else:
                body.append('    s[%d].%s = a%d;' % (2 + i, slot_member(t), i))
        if geos and entry == 'GEOSContext_setErrorMessageHandler_r':
            body.append('    bridge_geos_set_handler(a0, a1, a2);')
        if geos and entry == 'GEOS_finish_r':
            body.append('    bridge_geos_set_handler(a0, NULL, NULL);')
        body.append('    BRIDGE_CALL(%d, s);' % idx)
        body.extend(post)
        if geos and params and params[0].base == 'GeosContextHandle':
            body.append('    if (s[1].p) bridge_geos_deliver(a0, (const char *)s[1].p);')
        if rtype != 'void':
            body.append('    return (%s)(%s)s[0].%s;' % (pe_ret, 'void *' if rtype == 'delegate' else rtype, slot_member(rtype)))
        pe.append('%s CDECL bridge_%s(%s)\n{\n%s\n}\n' % (pe_ret, cname, sig, '\n'.join(body)))
        # --- Unix side
        ux.append('extern char %s[] __attribute__((weak));' % sym)
        utypes, uargs, pre, upost = [], [], [], []
        for i, (p, t) in enumerate(zip(params, ptypes)):
            a = 'p[%d]' % (2 + i)
            if t == 'double':
                utypes.append('double'); uargs.append(a + '.d')
            elif t == 'float':
                utypes.append('float'); uargs.append(a + '.f')
            elif t == 'delegate':
                utypes.append('void *')
                if 'Progress' in p.cs:
                    uargs.append('(void *)bridge_progress')
                elif geos and p.base == 'GEOSMessageHandler' and 'Error' in entry:
                    uargs.append('(%s.p ? (void *)bridge_geos_error : NULL)' % a)
                else:
                    uargs.append('NULL')  # no interrupt, no notices: GEOS runs without them
            elif i in long_ptrs.get(sym, ()) and p.base in ('int', 'Int32', 'uint', 'UInt32'):
                utypes.append('void *'); uargs.append('&l%d' % i)
                pre.append('    long l%d = %s.p ? *(int32_t *)%s.p : 0;' % (i, a, a))
                upost.append('    if (%s.p) *(int32_t *)%s.p = (int32_t)l%d;' % (a, a, i))
            elif p.base == 'WindowsVSIStatBufL':
                utypes.append('void *'); uargs.append('&st%d' % i)
                pre.append('    VSIStatBufL st%d; memset(&st%d, 0, sizeof(st%d));' % (i, i, i))
                upost.append('    bridge_stat_to_windows(%s.p, &st%d);' % (a, i))
            elif i > 0 and ptypes[i - 1] == 'delegate' and t == 'void *' and not p.indirect:
                utypes.append('void *'); uargs.append('NULL')  # the callback's user data
            else:
                utypes.append('int64_t' if t != 'void *' else 'void *')
                uargs.append(a + ('.p' if t == 'void *' else '.i'))
        if rtype in ('double', 'float'):
            ures, store = rtype, 'p[0].%s = ' % slot_member(rtype)
        elif rtype == 'void':
            ures, store = 'void', ''
        else:
            ures, store = 'int64_t', 'p[0].i = '
        call = '((%s (*)(%s))(void *)%s)(%s)' % (ures, ', '.join(utypes) or 'void', sym, ', '.join(uargs))
        ub = ['    bslot *p = args;',
              '    if (!%s) return bridge_missing(p, "%s");' % (sym, entry)]
        ub += pre
        if geos:
            ub.append('    bridge_geos_err_reset();')
        ub.append('    %s%s;' % (store, call))
        ub += upost
        if entry in PATH_RESULT:
            ub.append('    bridge_result_to_windows(p, %d);' % (PATH_RESULT[entry] == 'list'))
        if geos:
            ub.append('    p[1].p = bridge_geos_err_take();')
        ux.append('static long u_%s(void *args)\n{\n%s\n    return 0;\n}\n' % (cname, '\n'.join(ub)))
        table.append('    u_%s,' % cname)
    ux.append('const unixlib_entry_t __wine_unix_call_funcs[] =\n{\n%s\n};' % '\n'.join(table))
    with open(os.path.join(out, lib + '.spec'), 'w') as f:
        f.write('# Generated by gen.py from 005\'s DllImports: exports of the %s.dll bridge.\n' % lib)
        f.write('\n'.join(spec) + '\n')
    with open(os.path.join(out, lib + '_pe.c'), 'w') as f:
        f.write('\n'.join(pe) + '\n')
    with open(os.path.join(out, lib + '_unix.c'), 'w') as f:
        f.write('\n'.join(ux) + '\n')
    return len(names)


def main():
    src, out = sys.argv[1], sys.argv[2]
    headers = {'gdal': sys.argv[3] if len(sys.argv) > 3 else None,
               'geos_c': sys.argv[4] if len(sys.argv) > 4 else None}
    os.makedirs(out, exist_ok=True)
    libs, enums = parse(src)
    for lib, funcs in libs.items():
        lp = header_long_pointers(headers[lib], [c_ident(e) for e in funcs])
        n = generate(lib, funcs, enums, lp, out)
        print('%s: %d exports' % (lib, n))


if __name__ == '__main__':
    main()
