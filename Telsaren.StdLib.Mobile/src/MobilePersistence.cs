using System.Text;
using Telsaren.Compiler;
using Telsaren.Runtime.UI;
using Telsaren.VM;
using Telsaren.VM.Hosting;

namespace Telsaren.StdLib.Mobile;

using VM = Telsaren.VM.VM;

/// <summary>
/// The Mobile adapter for the persistence family: storage roots, path resolution, atomic writes,
/// async text, and refusals for the read-only bundle location.
/// </summary>
internal static partial class MobilePersistence
{
    /// <summary>
    /// Order matters only in that each step registers distinct members; the read-only refusals and
    /// stream guards replace earlier registrations of the same member names, so they must come
    /// after anything that would otherwise register those names.
    /// </summary>
    public static void Register(VM vm)
    {
        RegisterSpecialFolders(vm);
        RegisterPathResolution(vm);
        RegisterAtomicWrites(vm);
        RegisterSharedPathMembers(vm);
        RegisterReadOnlyRefusals(vm);
        RegisterStreamGuards(vm);
    }

    private static void RegisterSpecialFolders(VM vm)
    {
        vm.RegisterNativeSharedProperty("SpecialFolder", "Documents",
            (v, _) => FileSystemItemMethods.CreateInstance(v, RequirePaths(v).Documents));
        vm.RegisterNativeSharedProperty("SpecialFolder", "ApplicationData",
            (v, _) => FileSystemItemMethods.CreateInstance(v, RequirePaths(v).ApplicationData));
        vm.RegisterNativeSharedProperty("SpecialFolder", "Temporary",
            (v, _) => FileSystemItemMethods.CreateInstance(v, RequirePaths(v).Temporary));
        vm.RegisterNativeSharedProperty("SpecialFolder", "Resources",
            (v, _) => FileSystemItemMethods.CreateInstance(v, RequirePaths(v).Resources));
    }

    // ---- Path resolution ------------------------------------------------------------------------------

    // A stored path follows one rule: rooted stays rooted, relative resolves against Documents.
    private static void RegisterPathResolution(VM vm)
    {
        // A FileSystemItem argument keeps its identity and only has its stored path rewritten; any
        // other value is read as a string and wrapped in a fresh FileSystemItem.
        vm.RegisterNativePropertySetter("FileSystemItem", "$path",
            static (vm, args) =>
            {
                var value = args[1];
                var instance = args[0].AsObject;
                // The class check runs twice on the same value so the raw path and the returned
                // object agree; an item whose stored path is relative comes out resolved against
                // Documents.
                var raw = value.IsObject && value.AsObject.Class.EffectiveName == "FileSystemItem"
                    ? InstancePath(value)
                    : value.AsString;
                var resolved = ResolvePath(vm, raw);

                if (value.IsObject && value.AsObject.Class.EffectiveName == "FileSystemItem")
                {
                    instance.SetField("$path", Value.Str(resolved));
                    return value;
                }

                var item = FileSystemItemMethods.CreateInstance(vm, resolved);
                instance.SetField("$path", Value.Str(resolved));
                return item;
            });
    }

    // ---- Atomic writes ---------------------------------------------------------------------------------

    // WriteAllText / WriteAllBytes replace the destination atomically, so an interrupted write leaves
    // either the old complete contents or the new complete contents, never a truncated file.
    private static void RegisterAtomicWrites(VM vm)
    {
        // The text goes out as UTF-8 bytes through the shared Replace, so it gets the same
        // read-only refusal and error mapping as the byte overload.
        vm.RegisterNativeMethod("FileSystemItem", "WriteAllText", 1, static (vm, args) =>
            Replace(vm, InstancePath(args[0]), Encoding.UTF8.GetBytes(args[1].AsString)));
        vm.RegisterNativeMethod("FileSystemItem", "WriteAllText", 2, static (vm, args) =>
            Replace(vm, InstancePath(args[0]), ResolveEncoding(args[1]).GetBytes(args[2].AsString)));
        vm.RegisterNativeMethod("FileSystemItem", "WriteAllBytes", 1, static (vm, args) =>
            Replace(vm, InstancePath(args[0]), MemoryBlockMethods.GetBytes(args[1])));

        // Async twins that don't block the UI thread on a disk flush:
        //   FileSystemItem.WriteAllTextAsync(file, text[, token]) -> Task
        // The commit is posted back through EnqueueCallback, so the VM is only ever touched from the
        // thread that pumps it, and the pending-op count is held across the await.
        vm.RegisterNativeSharedMethod("FileSystemItem", "WriteAllTextAsync", 2, static (vm, args) =>
            ReplaceTextAsync(vm, InstancePath(args[0]), args[1].AsString, CancellationToken.None));
        // A token that is already cancelled yields a cancelled Task without ever starting a worker
        // or touching the file.
        vm.RegisterNativeSharedMethod("FileSystemItem", "WriteAllTextAsync", 3, static (vm, args) =>
            ReplaceTextAsync(vm, InstancePath(args[0]), args[1].AsString, GetCancellationToken(args[2])));
    }

    private static Value Replace(VM vm, string destination, byte[] bytes)
    {
        // The refusal throws before the atomic replace starts, so nothing under Resources is ever
        // created, even as a temporary file.
        RefuseReadOnlyDestination(vm, destination);
        try { MobileAtomicFile.Replace(destination, bytes); }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            // Only IO and access failures are mapped to a runtime error naming the destination;
            // any other exception propagates unchanged.
            throw WriteError(destination, error);
        }
        return Value.NothingValue;
    }

    // The async twin: the replace runs on a worker, the Task is completed on the pump thread, and a
    // failure surfaces as a faulted Task carrying the same RuntimeError the sync write raises.
    // Read-only roots are refused before any task or worker exists.
    private static Value ReplaceTextAsync(VM vm, string destination, string content, CancellationToken token)
    {
        // The refusal throws synchronously to the caller rather than producing a faulted Task,
        // because it runs before the Task exists.
        RefuseReadOnlyDestination(vm, destination);
        var task = vm.CreateTaskForHost();
        if (token.IsCancellationRequested)
        {
            task.Cancel();
            return Value.Task(task);
        }

        // The pending-op count is raised before the worker starts, and every exit path below
        // lowers it inside a posted callback, so the VM cannot treat itself as idle while the
        // write is in flight.
        vm.RegisterPendingAsyncOp();
        _ = Task.Run(async () =>
        {
            try
            {
                // Text written asynchronously is always UTF-8; there is no encoding overload here.
                await MobileAtomicFile.ReplaceAsync(destination, content, Encoding.UTF8, token);
                vm.EnqueueCallback(vmInner =>
                {
                    task.Complete(Value.NothingValue);
                    vmInner.CompletePendingAsyncOp();
                });
            }
            catch (OperationCanceledException)
            {
                vm.EnqueueCallback(vmInner =>
                {
                    task.Cancel();
                    vmInner.CompletePendingAsyncOp();
                });
            }
            catch (Exception error) when (error is IOException or UnauthorizedAccessException)
            {
                // The error is built on the worker, but the Task is faulted only inside the
                // callback, so the Task is mutated solely on the pump thread.
                var runtime = WriteError(destination, error);
                vm.EnqueueCallback(vmInner =>
                {
                    task.Fault(runtime);
                    vmInner.CompletePendingAsyncOp();
                });
            }
        });
        return Value.Task(task);
    }

    // ---- Shared paths: Exists, TempFile, async text ----------------------------------------------------

    //   Exists(path)                 — 1, file or folder
    //   TempFile()                   — 0, empty temp file created and returned
    //   ReadAllTextAsync(path)       — 1, Task / String
    //   ReadAllTextAsync(path, token) — 2, cancellable
    private static void RegisterSharedPathMembers(VM vm)
    {
        // The path resolves against Documents when relative, and it is true for either a file or a
        // folder.
        vm.RegisterNativeSharedMethod("FileSystemItem", "Exists", 1, static (vm, args) =>
            Value.Bool(File.Exists(ResolvePath(vm, args[0].AsString))
                       || Directory.Exists(ResolvePath(vm, args[0].AsString))));

        // Creates an empty, uniquely named file in the Temporary storage root.
        vm.RegisterNativeSharedMethod("FileSystemItem", "TempFile", 0, static (vm, _) =>
        {
            // A GUID in "N" format makes the name unique without a lookup. For example "telsaren-"
            // plus 32 hex digits plus ".tmp" is 44 characters.
            var path = Path.Combine(RequirePaths(vm).Temporary, "telsaren-" + Guid.NewGuid().ToString("N") + ".tmp");
            File.WriteAllBytes(path, []);
            return FileSystemItemMethods.CreateInstance(vm, path);
        });

        // Async twins of ReadAllText, using the same posting-back path as WriteAllTextAsync: the read
        // runs on a worker and the Task is completed on the thread that pumps the VM.
        RegisterReadTextAsync(vm, 1, static (vm, args) => (ResolvePath(vm, args[0].AsString), CancellationToken.None));
        // The token is the second argument; the path is resolved the same way as Exists.
        RegisterReadTextAsync(vm, 2, static (vm, args) => (ResolvePath(vm, args[0].AsString), GetCancellationToken(args[1])));
    }

    /// <summary>The shared shape of an async read overload, differing only in how its path and
    /// cancellation token come off the arguments.</summary>
    private static void RegisterReadTextAsync(VM vm, int arity,
        Func<VM, ReadOnlySpan<Value>, (string Path, CancellationToken Token)> prepare)
    {
        // The lambda captures the registering vm for the pending-op count, but completes through
        // the invoking v; the two are expected to be the same VM.
        vm.RegisterNativeSharedMethod("FileSystemItem", "ReadAllTextAsync", arity, (v, args) =>
        {
            var (path, token) = prepare(v, args);
            var task = v.CreateTaskForHost();
            if (token.IsCancellationRequested)
            {
                task.Cancel();
                return Value.Task(task);
            }

            vm.RegisterPendingAsyncOp();
            _ = Task.Run(async () =>
            {
                try
                {
                    // File.ReadAllTextAsync detects the encoding from a byte-order mark and
                    // otherwise reads as UTF-8.
                    var text = await File.ReadAllTextAsync(path, token);
                    v.EnqueueCallback(vmInner =>
                    {
                        task.Complete(Value.Str(text));
                        vmInner.CompletePendingAsyncOp();
                    });
                }
                catch (OperationCanceledException)
                {
                    v.EnqueueCallback(vmInner =>
                    {
                        task.Cancel();
                        vmInner.CompletePendingAsyncOp();
                    });
                }
                catch (Exception error) when (error is IOException or UnauthorizedAccessException)
                {
                    v.EnqueueCallback(vmInner =>
                    {
                        // The message is built inside the callback from the captured path,
                        // mirroring WriteError's shape but with "read".
                        task.Fault(new RuntimeError($"Could not read file '{path}': {error.Message}",
                            SourceLocation.None, ErrorCategory.IO));
                        vmInner.CompletePendingAsyncOp();
                    });
                }
                catch (Exception error)
                {
                    v.EnqueueCallback(vmInner =>
                    {
                        task.Fault(Wrap(error));
                        vmInner.CompletePendingAsyncOp();
                    });
                }
            });
            return Value.Task(task);
        });
    }

    // ---- Read-only bundle location ---------------------------------------------------------------------

    // The Resources root is read-only, so every write-role member refuses a destination inside it with a
    // runtime error before touching the file system:
    //   IsWritable     — false inside the bundle; otherwise probed fresh on each query
    //   CreateFile     — refuses read-only, then runs the shared create
    //   AppendText / AppendLine / AppendBytes — refuse read-only, then append
    //   Delete / DeleteAll / Rename / CopyTo / CopyAs / MoveTo — refuse a read-only destination, then run
    private static void RegisterReadOnlyRefusals(VM vm)
    {
        // Outside the bundle the answer comes from a live probe rather than a cached flag, so it
        // reflects permission changes between queries.
        vm.RegisterNativeProperty("FileSystemItem", "IsWritable", (vm, args) =>
        {
            var path = InstancePath(args[0]);
            if (IsReadOnlyLocation(vm, path)) return Value.Bool(false);
            try
            {
                // Opening for write without writing leaves the file contents and length untouched.
                if (File.Exists(path)) { using var _ = File.OpenWrite(path); return Value.Bool(true); }
                if (Directory.Exists(path))
                {
                    // A GUID-suffixed probe name avoids clashing with a real file and with
                    // concurrent probes; it is deleted straight after.
                    var probe = Path.Combine(path, ".telsaren_write_test_" + Guid.NewGuid());
                    File.WriteAllText(probe, "");
                    File.Delete(probe);
                    return Value.Bool(true);
                }
                // A path that does not exist reports false rather than asking whether its parent
                // is writable.
                return Value.Bool(false);
            }
            catch { return Value.Bool(false); }
        });

        vm.RegisterNativeMethod("FileSystemItem", "CreateFile", 0, (vm, args) =>
        {
            RefuseReadOnlyDestination(vm, InstancePath(args[0]));
            return SharedCreateFile(args);
        });

        // The loop variables are captured per iteration, so each registered lambda sees its own
        // name and arity.
        foreach (var (name, arity) in new[] { ("AppendText", 1), ("AppendText", 2), ("AppendLine", 1), ("AppendLine", 2) })
        {
            vm.RegisterNativeMethod("FileSystemItem", name, arity, (vm, args) =>
            {
                var path = InstancePath(args[0]);
                RefuseReadOnlyDestination(vm, path);
                // With arity 2 the third argument selects the encoding; otherwise UTF-8 is used.
                // AppendLine uses the platform newline.
                return name == "AppendLine"
                    ? Append(path, args[1].AsString + Environment.NewLine,
                        arity == 2 ? ResolveEncoding(args[2]) : Encoding.UTF8)
                    : Append(path, args[1].AsString, arity == 2 ? ResolveEncoding(args[2]) : Encoding.UTF8);
            });
        }

        vm.RegisterNativeMethod("FileSystemItem", "AppendBytes", 1, (vm, args) =>
        {
            var path = InstancePath(args[0]);
            RefuseReadOnlyDestination(vm, path);
            return Append(path, MemoryBlockMethods.GetBytes(args[1]));
        });

        // Directory.Delete without recursion throws on a non-empty folder, which WrapShared turns
        // into a runtime error; DeleteAll is the recursive form.
        vm.RegisterNativeMethod("FileSystemItem", "Delete", 0, (vm, args) =>
            RefuseThen(vm, InstancePath(args[0]), path => WrapShared(() =>
            {
                if (File.Exists(path)) File.Delete(path);
                else if (Directory.Exists(path)) Directory.Delete(path);
                return Value.NothingValue;
            })));

        vm.RegisterNativeMethod("FileSystemItem", "DeleteAll", 0, (vm, args) =>
            RefuseThen(vm, InstancePath(args[0]), path => WrapShared(() =>
            {
                // A missing path is a silent no-op, while a file is rejected.
                if (File.Exists(path)) throw new IOException("DeleteAll can only be used on folders.");
                if (Directory.Exists(path)) Directory.Delete(path, true);
                return Value.NothingValue;
            })));

        vm.RegisterNativeMethod("FileSystemItem", "Rename", 1, (vm, args) =>
        {
            var newName = args[1].AsString;
            return RefuseThen(vm, InstancePath(args[0]), path => WrapShared(() =>
            {
                if (!File.Exists(path) && !Directory.Exists(path)) throw new IOException($"Path not found: {path}");
                // The new name is combined with the parent folder, so a name containing separators
                // can place the entry elsewhere; only the source path is checked against the
                // bundle.
                var parent = Path.GetDirectoryName(path) ?? throw new IOException("Cannot rename a root path.");
                var newPath = Path.Combine(parent, newName);
                if (File.Exists(path)) File.Move(path, newPath); else Directory.Move(path, newPath);
                return Value.NothingValue;
            }));
        });

        vm.RegisterNativeMethod("FileSystemItem", "CopyTo", 1, (vm, args) =>
        {
            var srcPath = InstancePath(args[0]);
            // The read-only check applies to the destination folder only, since copying out of the
            // bundle is allowed.
            return RefuseThen(vm, InstancePath(args[1]), path => WrapShared(() =>
            {
                if (!File.Exists(srcPath) && !Directory.Exists(srcPath)) throw new IOException("Path not found: " + srcPath);
                // CopyTo needs an existing destination folder and keeps the source's file name,
                // while CopyAs takes the full target path.
                if (!Directory.Exists(path)) throw new IOException("Destination folder not found: " + path);
                CopyEntry(srcPath, Path.Combine(path, Path.GetFileName(srcPath)));
                return Value.NothingValue;
            }));
        });

        vm.RegisterNativeMethod("FileSystemItem", "CopyAs", 1, (vm, args) =>
        {
            var srcPath = InstancePath(args[0]);
            return RefuseThen(vm, InstancePath(args[1]), path => WrapShared(() =>
            {
                if (!File.Exists(srcPath) && !Directory.Exists(srcPath)) throw new IOException("Path not found: " + srcPath);
                CopyEntry(srcPath, path);
                return Value.NothingValue;
            }));
        });

        vm.RegisterNativeMethod("FileSystemItem", "MoveTo", 1, (vm, args) =>
        {
            var srcPath = InstancePath(args[0]);
            return RefuseThen(vm, InstancePath(args[1]), path => WrapShared(() =>
            {
                if (!File.Exists(srcPath) && !Directory.Exists(srcPath)) throw new IOException("Path not found: " + srcPath);
                if (!Directory.Exists(path)) throw new IOException("Destination folder not found: " + path);
                var dest = Path.Combine(path, Path.GetFileName(srcPath));
                // This is a plain move, not a copy-and-delete, and the source's location is not
                // refused, so moving out of the bundle relies on the OS to fail.
                if (File.Exists(srcPath)) File.Move(srcPath, dest); else Directory.Move(srcPath, dest);
                return Value.NothingValue;
            }));
        });
    }

    /// <summary>Creates an empty file, refusing a path that already exists.</summary>
    private static Value SharedCreateFile(ReadOnlySpan<Value> args)
    {
        var path = InstancePath(args[0]);
        try
        {
            // The existence check and the create are separate steps, so a file created between
            // them is overwritten by File.Create.
            if (File.Exists(path) || Directory.Exists(path)) throw new IOException("Already exists: " + path);
            File.Create(path).Dispose();
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            throw Wrap(error);
        }
        return Value.NothingValue;
    }

    /// <summary>Append to a file, creating it when absent, in the given encoding.</summary>
    private static Value Append(string destination, string text, Encoding encoding)
    {
        try { File.AppendAllText(destination, text, encoding); }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            throw Wrap(error);
        }
        return Value.NothingValue;
    }

    /// <summary>Append raw bytes to a file, creating it when absent.</summary>
    private static Value Append(string destination, byte[] bytes)
    {
        try { File.AppendAllBytes(destination, bytes); }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            throw Wrap(error);
        }
        return Value.NothingValue;
    }

    /// <summary>Copies one file or a whole folder tree to <paramref name="destination"/>.</summary>
    private static void CopyEntry(string source, string destination)
    {
        // Files are overwritten at the destination; a folder merges into any existing folder of
        // that name.
        if (File.Exists(source)) File.Copy(source, destination, overwrite: true);
        else CopyDirectoryRecursive(source, destination);
    }

    /// <summary>Recursive folder copy, overwriting colliding files.</summary>
    private static void CopyDirectoryRecursive(string sourceDir, string destDir)
    {
        // CreateDirectory is a no-op when the folder exists, which is what allows the merge.
        Directory.CreateDirectory(destDir);
        foreach (var file in Directory.GetFiles(sourceDir))
            File.Copy(file, Path.Combine(destDir, Path.GetFileName(file)), overwrite: true);
        foreach (var dir in Directory.GetDirectories(sourceDir))
            CopyDirectoryRecursive(dir, Path.Combine(destDir, Path.GetFileName(dir)));
    }

    // ---- Stream write guards ----------------------------------------------------------------------------

    // A write-mode stream opener must refuse a read-only destination before anything can be created
    // or truncated.
    private static void RegisterStreamGuards(VM vm)
    {
        // The one-argument TextStream constructor opens without a mode check, so no refusal is
        // applied to it.
        vm.RegisterNativeMethod("TextStream", "Constructor", 1,
            (vm, args) => OpenTextStream(vm, args, appendPosition: 0));
        vm.RegisterNativeMethod("TextStream", "Constructor", 2, static (vm, args) =>
        {
            // Only the "create" and "append" modes can change the file; other modes open without a
            // refusal.
            if (args[1].AsString is "create" or "append") RefuseReadOnlyDestination(vm, InstancePath(args[0]));
            return OpenTextStream(vm, args, appendPosition: 0);
        });
        vm.RegisterNativeMethod("BinaryStream", "Constructor", 1, (vm, args) =>
            OpenBinaryStream(vm, args, FileMode.Open));
        vm.RegisterNativeMethod("BinaryStream", "Constructor", 2, static (vm, args) =>
        {
            if (args[1].AsString == "create") RefuseReadOnlyDestination(vm, InstancePath(args[0]));
            // Every two-argument BinaryStream open may create the file, but only the "create" mode
            // is checked against the bundle.
            return OpenBinaryStream(vm, args, FileMode.OpenOrCreate, allowCreate: true);
        });
    }

    // ---- Helpers --------------------------------------------------------------------------------------

    private static MobileStoragePaths RequirePaths(VM vm) => vm.MobileStoragePaths
        ?? throw new RuntimeError("The Mobile host did not supply storage paths.",
            SourceLocation.None, ErrorCategory.IO);

    /// <summary>The raw path stored on a FileSystemItem instance.</summary>
    private static string InstancePath(Value instance)
        => instance.AsObject.GetField("$path").AsString;

    /// <summary>
    /// The one place a storage root becomes a working path. Rooted stays rooted; relative resolves against
    /// Documents.
    /// </summary>
    private static string ResolvePath(VM vm, string path)
    {
        var paths = RequirePaths(vm);
        return Path.IsPathFullyQualified(path) ? path : Path.Combine(paths.Documents, path);
    }

    /// <summary>True when the path lies under the bundled Resources tree, which is read-only.</summary>
    private static bool IsReadOnlyLocation(VM vm, string path)
        => IsUnderRoot(RequirePaths(vm).Resources, path);

    /// <summary>Throws a <see cref="RuntimeError"/> when the destination lies inside a read-only location.</summary>
    internal static void RefuseReadOnlyDestination(VM vm, string destination)
    {
        if (IsReadOnlyLocation(vm, destination))
            throw new RuntimeError(
                $"The Mobile bundle is read-only: '{destination}'",
                SourceLocation.None, ErrorCategory.IO);
    }

    /// <summary>Refuses a read-only destination first, then runs the shared file operation.</summary>
    private static Value RefuseThen(VM vm, string destination, Func<string, Value> shared)
    {
        RefuseReadOnlyDestination(vm, destination);
        return shared(destination);
    }

    /// <summary>Converts shared filesystem failures into the role's typed runtime errors.</summary>
    private static Value WrapShared(Func<Value> action)
    {
        try { return action(); }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            throw Wrap(error);
        }
    }

    /// <summary>Full-path-aware containment: the root itself and children are under; siblings are not.</summary>
    internal static bool IsUnderRoot(string root, string path)
    {
        // Trimming a trailing separator keeps "root/" and "root" equal. The added separator in the
        // prefix test stops "/app/Resources2" from counting as under "/app/Resources".
        var normalized = Path.TrimEndingDirectorySeparator(Path.GetFullPath(root));
        var full = Path.GetFullPath(path);
        // The comparison ignores case, so a case-variant spelling of the bundle path is still
        // refused.
        return string.Equals(full, normalized, StringComparison.OrdinalIgnoreCase)
            || full.StartsWith(normalized + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Maps a filesystem error from an atomic write to the role's typed runtime error.</summary>
    private static RuntimeError WriteError(string destination, Exception error)
        => new($"Could not write file '{destination}': {error.Message}",
            SourceLocation.None, ErrorCategory.IO);

    private static RuntimeError Wrap(Exception error)
        => new(error.Message, SourceLocation.None, ErrorCategory.IO);
}
