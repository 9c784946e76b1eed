# Stand-in for what WPF lacks on Linux: copies assemblies of Windows' WPF runtime pack into an output
# folder as plain IL, their precompiled Windows code and its tables dropped, so that WPF types load
# (WPF itself still does not run). Usage: StripReadyToRun.py OUTDIR DLL...
import struct, sys

def strip(src, dst):
    d = bytearray(open(src, 'rb').read())
    pe = struct.unpack_from('<I', d, 0x3c)[0]
    sections = struct.unpack_from('<H', d, pe + 6)[0]
    optional_size = struct.unpack_from('<H', d, pe + 20)[0]
    optional = pe + 24
    directories = optional + (112 if struct.unpack_from('<H', d, optional)[0] == 0x20b else 96)
    cli_rva = struct.unpack_from('<I', d, directories + 14 * 8)[0]
    table = optional + optional_size
    def rva_to_offset(rva):
        for i in range(sections):
            size, address, raw_size, raw = struct.unpack_from('<IIII', d, table + i * 40 + 8)
            if address <= rva < address + max(size, raw_size):
                return rva - address + raw
    cli = rva_to_offset(cli_rva)
    flags = struct.unpack_from('<I', d, cli + 16)[0]
    struct.pack_into('<I', d, cli + 16, flags | 0x1)        # IL only
    struct.pack_into('<II', d, cli + 64, 0, 0)              # no ReadyToRun header
    for i in (0, 1, 3, 5, 6, 9, 10, 12, 13):                # exports, imports, unwind, relocations ...
        struct.pack_into('<II', d, directories + i * 8, 0, 0)
    drop_module_initializer(d, cli, rva_to_offset)
    open(dst, 'wb').write(d)

def drop_module_initializer(d, cli, rva_to_offset):
    # The module's type initializer loads WPF's native parts: it is renamed so that it never runs.
    root = rva_to_offset(struct.unpack_from('<I', d, cli + 8)[0])
    version_length = struct.unpack_from('<I', d, root + 12)[0]
    p = root + 16 + version_length + 2
    streams = {}
    for _ in range(struct.unpack_from('<H', d, p)[0]):
        offset, size = struct.unpack_from('<II', d, p + 2)
        name_end = d.index(0, p + 10)
        streams[d[p + 10:name_end].decode()] = root + offset
        p = p + 8 + ((name_end - (p + 10)) // 4 + 1) * 4
    tables, strings = streams['#~'], streams['#Strings']
    heap_sizes = d[tables + 6]
    valid = struct.unpack_from('<Q', d, tables + 8)[0]
    rows, p = {}, tables + 24
    for t in range(64):
        if valid >> t & 1:
            rows[t] = struct.unpack_from('<I', d, p)[0]
            p += 4
    string_index, guid_index, blob_index = (4 if heap_sizes & f else 2 for f in (1, 2, 4))
    def index(*ts, bits=0):
        n = max(rows.get(t, 0) for t in ts)
        return 2 if n < (1 << (16 - bits)) else 4
    type_def_or_ref = index(1, 2, 27, bits=2)
    sizes = {0: 2 + string_index + 3 * guid_index, 1: index(0, 1, 26, 35, bits=2) + 2 * string_index,
             2: 4 + 2 * string_index + type_def_or_ref + index(4) + index(6), 3: index(4),
             4: 2 + string_index + blob_index, 5: index(6)}
    method_defs = p + sum(sizes[t] * rows.get(t, 0) for t in range(6))
    type_defs = p + sum(sizes[t] * rows.get(t, 0) for t in range(2))
    method_index = index(6)
    def read(at, width):
        return struct.unpack_from('<I' if width == 4 else '<H', d, at)[0]
    first = read(type_defs + 4 + 2 * string_index + type_def_or_ref + index(4), method_index)
    last = read(type_defs + sizes[2] + 4 + 2 * string_index + type_def_or_ref + index(4), method_index) if rows[2] > 1 else rows[6] + 1
    method_size = 4 + 2 + 2 + string_index + blob_index + index(8)
    for m in range(first, last):
        row = method_defs + (m - 1) * method_size
        name = read(row + 8, string_index)
        if d[strings + name:strings + name + 7] == b'.cctor\0':
            struct.pack_into('<H', d, row + 6, read(row + 6, 2) & ~0x1800)
            struct.pack_into('<I' if string_index == 4 else '<H', d, row + 8, name + 1)

for path in sys.argv[2:]:
    strip(path, sys.argv[1] + '/' + path.replace('\\', '/').split('/')[-1])
