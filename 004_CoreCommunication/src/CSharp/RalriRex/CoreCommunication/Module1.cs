/*
 * Connects a native communication core to managed code. It declares the native, Win32 and Winsock
 * functions the core calls, and it supplies allocator and container helpers that work on raw
 * struct offsets. Native events reach a managed comm class through a GCHandle kept in native
 * memory. Allocate and Deallocate must be called as a pair, because large blocks are over-aligned
 * and keep their real start address just below the pointer handed out. Module startup runs
 * InitializeLanguageSupport, which stores a stage message in a string GCHandle before each step
 * and bumps a counter that DomainUnload and CleanupOnFailure later decrement. A reference-counted
 * lock guards setup of the exit lists built by _initatexit_m and _initatexit_app_domain.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

internal unsafe partial class Module1
{
    /// <summary>
    /// FixedAddressValueType keeps this static at one address for the life of the domain, so native
    /// code may hold a pointer to it; ResetDomainProgress1 sets it back to NotStarted.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static b.Progress domainProgress1;

    /// <summary>
    /// Set to 1 by the first DomainUnload through Interlocked.Exchange. Any later unload call
    /// therefore sees a nonzero old value and returns at once. ResetDomainUninitialized sets it
    /// back to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int domainUninitialized;

    /// <summary>
    /// Reset to NotStarted by ResetDomainProgress2; like the other fixed-address statics, it keeps
    /// its address so native pointers to it stay valid.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static b.Progress domainProgress2;

    /// <summary>
    /// DomainUnload does nothing while this is 0, so an unload event that arrives before
    /// initialization has finished runs no exit callbacks.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int domainInitialized;

    /// <summary>
    /// Reset to NotStarted by ResetDomainProgress3.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static b.Progress domainProgress3;

    /// <summary>
    /// Cleared to false by ResetDomainFlag.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static bool domainFlag;

    /// <summary>
    /// Reset to NotStarted by ResetDomainProgress4.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static b.Progress domainProgress4;

    /// <summary>
    /// End of the app-domain exit list. _initatexit_app_domain sets it equal to the begin pointer,
    /// so begin == end means the list holds no entries yet.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Native form of a GCHandle. Null means none exists, and GetLockHandle then returns null
    /// instead of building a handle from a zero pointer.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static void* lockHandle;

    /// <summary>
    /// Counts AcquireLock calls not yet matched by ReleaseLock. AddLockRef restarts it from 0
    /// whenever it has to create a new lock object, and ReleaseLockRef calls to() when it drops
    /// back to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int lockRefCount;

    /// <summary>
    /// Capacity of the app-domain exit list in slots. 32 slots of 4 bytes fill the 128 bytes that
    /// _initatexit_app_domain allocates.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;

    /// <summary>
    /// Start of the app-domain exit list, stored in EncodePointer form. Pass it through
    /// DecodePointer before any use as an address.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// Reverses EncodePointer within the same process; an encoded value is not a usable address
    /// until it has been decoded.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    public static extern void* DecodePointer(void* _Ptr);

    /// <summary>
    /// Turns a pointer into a process-specific encoded value. Both exit-list initializers store
    /// their list heads this way, so readers must call DecodePointer first.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    public static extern void* EncodePointer(void* _Ptr);

    /// <summary>
    /// MethodImplOptions.Unmanaged with PreserveSig binds the call straight to native code and
    /// returns its int unchanged. Failures come back as status values, not exceptions; the same
    /// holds for every declaration below that carries these flags.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern int NativeDeviceCommand(
      int p0,
      ulong p1,
      byte* p2,
      int p3,
      byte* p4,
      int* p5);

    /// <summary>
    /// Output values come back through the pointer arguments, so each must point to writable memory
    /// for the length of the call.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern int NativeGetBuffer(
      byte** p0,
      int* p1,
      int* p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern int NativeNetworkCommand(
      NetworkInfo p0,
      ulong p1,
      byte* p2,
      int p3,
      int p4,
      byte** p5,
      int* p6,
      int* p7);

    /// <summary>
    /// Returns a raw native pointer that the garbage collector neither tracks nor frees; whatever
    /// receives it must release it through native code.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern MulticastCmdManager* CreateMulticastCmdManager(
      ap* p0,
      aq* p1,
      BroadcasterData** p2,
      int p3);

    /// <summary>
    /// The CRT invalid-parameter handler with no info and no return. Allocate and Deallocate call
    /// it when new returns null or a stored block header fails its checks, and execution does not
    /// continue past that point.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern void _invalid_parameter_noinfo_noreturn();

    /// <summary>
    /// One of the native clear functions; the onRemove callbacks below forward to these with the
    /// same event pointer.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern void clearFingerPrintEvent(FingerPrintEvent* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern void clearDiscoverEvent(DiscoverEvent* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern FingerPrintChecker* CreateFingerPrintChecker(
      at* p0,
      au* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern BroadCaster* CreateBroadCaster(
      bd* p0,
      be* p1,
      bd* p2,
      be* p3);

    /// <summary>
    /// Returns the native int status unchanged, so callers must check it themselves.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern int BroadCasterSend(
      BroadCaster* p0,
      byte* p1,
      sbyte* p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern int BroadCasterExecute(BroadCaster* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern void clearDeviceCmdEvent(DeviceCmdEvent* p0);

    /// <summary>
    /// Releases a critical section set up by InitializeCriticalSection; no thread may own or wait
    /// on it at the time.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern int __CxxQueryExceptionSize();

    /// <summary>
    /// Raises a native C++ exception from the object and throw-info pair; control does not return
    /// to the caller.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern DiscoveryManager* CreateDiscoveryManager(
      am* p0,
      an* p1,
      BroadcasterData** p2,
      int p3);

    /// <summary>
    /// Native array allocation; blocks from it are meant to be released through DeleteArray, not
    /// free or delete.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern void* NewArray(uint p0);

    /// <summary>
    /// IP Helper ARP request: destination and source IPv4 addresses in network order, a MAC buffer,
    /// and a length that carries the buffer size in and the bytes written out. A return of 0 means
    /// success.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern uint SendARP(
      uint p0,
      uint p1,
      void* p2,
      uint* p3);

    /// <summary>
    /// Returns nonzero on success; a reset event stays unsignaled until SetEvent is called on it.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int ResetEvent(void* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern int __CxxDetectRethrow(void* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern void clearMulticastCmdEvent(MulticastCmdEvent* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    /// <summary>
    /// Closes a kernel handle such as one from CreateEventW; the handle value must not be used
    /// again afterwards.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int CloseHandle(void* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    /// <summary>
    /// Signals the event; returns nonzero on success, with error detail from GetLastError.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int SetEvent(void* p0);

    /// <summary>
    /// Sends a null-terminated UTF-16 string to an attached debugger and does nothing visible
    /// without one.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern void OutputDebugStringW(char* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern uint inet_addr(sbyte* p0);

    /// <summary>
    /// Blocks the calling thread for the given number of milliseconds.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern void Sleep(uint p0);

    /// <summary>
    /// Sized C++ delete; the one-argument overload below is the one Deallocate uses.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern void delete(void* p0, uint p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern void delete(void* p0);

    /// <summary>
    /// The second and third arguments pick manual reset and initial signaled state. The result is
    /// null on failure, and a handle that succeeds needs CloseHandle.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern void* CreateEventW(_SECURITY_ATTRIBUTES* p0, int p1, int p2, char* p3);

    /// <summary>
    /// Duplicates a C string with malloc, so the copy is released with free.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern sbyte* _strdup(sbyte* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    /// <summary>
    /// Returns WAIT_OBJECT_0 (0) when the object is signaled and WAIT_TIMEOUT (258) when the
    /// interval runs out first.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern uint WaitForSingleObject(void* p0, uint p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern void ThrowStdError(sbyte* p0);

    /// <summary>
    /// Raises std::bad_alloc. Allocate calls it when count times size, or the aligned size, would
    /// overflow 32 bits.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern void ThrowBadAlloc();

    /// <summary>
    /// Must run before the first EnterCriticalSection on the same structure; the IsQueueEmpty
    /// overloads assume this has happened for the section at offset 0.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern void InitializeCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// Releases one level of ownership; each EnterCriticalSection needs exactly one matching call
    /// on the same thread.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// C++ operator new, escaped with @ because new is a C# keyword. Allocate treats a null result
    /// as fatal.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern void* @new(uint p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern void clearAtomicMsg(AtomicMsg* p0);

    /// <summary>
    /// Waits on an array of p0 handles. A nonzero p2 waits for all of them, zero waits for any one,
    /// and the result identifies which object completed.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern uint WaitForMultipleObjects(uint p0, void** p1, int p2, uint p3);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    /// <summary>
    /// Converts a 16-bit value to network byte order. On little-endian x86, 80 (0x0050) becomes
    /// 20480 (0x5000).
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern ushort htons(ushort p0);

    /// <summary>
    /// Blocks until the calling thread owns the section; the same thread may enter again
    /// recursively.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// Copies bytes even when source and destination overlap, which lets MoveRange shift elements
    /// inside one buffer.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern void* memmove(void* p0, void* p1, uint p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern void clearMulticastMsg(MulticastMsg* p0);

    /// <summary>
    /// Converts a socket address to host and service text. A return of 0 means success, otherwise a
    /// Winsock error code.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int getnameinfo(
      sockaddr* p0,
      int p1,
      sbyte* p2,
      uint p3,
      sbyte* p4,
      uint p5,
      int p6);

    /// <summary>
    /// Native array release, paired with NewArray; clearGUIEvent uses the single-argument form.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern void DeleteArray(
      void* p0,
      uint p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern void DeleteArray(void* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern void __std_exception_destroy(__std_exception_data* p0);

    /// <summary>
    /// Returns a raw native manager pointer whose lifetime is not tracked by the garbage collector.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern DeviceCmdManager* CreateDeviceCmdManager(
      uint p0,
      ba* p1,
      bb* p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int WSACleanup();

    /// <summary>
    /// WSAStartup must succeed before any socket call, and each successful call needs a matching
    /// WSACleanup.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int WSAStartup(ushort p0, WSAData* p1);

    /// <summary>
    /// C runtime heap allocation, a different pool from new and delete; release it only with free.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern void* malloc(uint p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int bind(uint p0, sockaddr* p1, int p2);

    /// <summary>
    /// Reads the high-resolution counter; dividing a difference of readings by
    /// QueryPerformanceFrequency gives seconds.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int QueryPerformanceCounter(_LARGE_INTEGER* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int closesocket(uint p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern hostent* gethostbyname(sbyte* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern void free(void* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int QueryPerformanceFrequency(_LARGE_INTEGER* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int getsockname(
      uint p0,
      sockaddr* p1,
      int* p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern uint GetLastError();

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int send(uint p0, sbyte* p1, int p2, int p3);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern void* IcmpCreateFile();

    /// <summary>
    /// Returns a socket handle, or INVALID_SOCKET (all bits set, uint.MaxValue) on failure, with
    /// the reason in WSAGetLastError.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern uint socket(int p0, int p1, int p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int connect(uint p0, sockaddr* p1, int p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int IcmpCloseHandle(void* p0);

    /// <summary>
    /// Returns the bytes received, 0 when the peer closed the connection, or SOCKET_ERROR (-1).
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int recv(uint p0, sbyte* p1, int p2, int p3);

    /// <summary>
    /// Converts a 32-bit value to network byte order. On little-endian x86, 1 becomes 16777216
    /// (0x01000000).
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern uint htonl(uint p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int setsockopt(
      uint p0,
      int p1,
      int p2,
      sbyte* p3,
      int p4);

    /// <summary>
    /// Gives the Winsock error for the last failed socket call on this thread, so read it right
    /// after that call.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, SetLastError = true)]
    internal static extern int WSAGetLastError();

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern void* _getFiberPtrId();

    /// <summary>
    /// Runs C runtime termination without ending the process; OnNativeExit calls it only while hh
    /// is set.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern void _cexit();

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern void abort();

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    internal static extern void __security_init_cookie();

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = true)]
    internal static extern void terminate();

    /// <summary>
    /// These Destroy overloads have empty bodies. Calling one releases nothing, so any memory the
    /// object points to is still owned by whoever allocated it.
    /// </summary>
    internal static void Destroy(std._Container_base12* d)
    {
    }

    internal static void Destroy(std._Iterator_base12* d)
    {
    }

    /// <summary>
    /// Allocates _Count elements of _Sz bytes each. A zero count gives null, and an overflowing
    /// product raises bad_alloc. When aligned allocation is requested and the block is at least
    /// 4096 bytes, the raw block is 35 bytes larger and the returned address is rounded up to a
    /// 32-byte boundary, with the raw address kept in the 4 bytes just below it. Only Deallocate
    /// with the same count and size can free such a block.
    /// </summary>
    internal static void* Allocate(
      uint _Count,
      uint _Sz,
      [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool _Try_aligned_allocation)
    {
      // A zero count allocates nothing; a later Deallocate with count 0 passes this null straight
      // to delete.
      if (_Count == 0U)
        return (void*) null;
      // Checks for overflow by division before multiplying. For example, _Sz 8 and _Count
      // 600000000 give 536870911 < 600000000, so ThrowBadAlloc runs.
      if (uint.MaxValue / _Sz < _Count)
        Module1.ThrowBadAlloc();
      uint num1 = _Count * _Sz;
      // Small blocks, or callers not asking for alignment, take the plain new path below.
      if (_Try_aligned_allocation && 4096U <= num1)
      {
        // 35 covers up to 31 bytes of slack to reach a 32-byte boundary plus 4 bytes for the
        // stored raw pointer. If adding them wraps past uint.MaxValue, num2 ends up no larger than
        // num1 and bad_alloc is raised.
        uint num2 = num1 + 35U;
        if (num2 <= num1)
          Module1.ThrowBadAlloc();
        // A null result here is treated as fatal, not returned to the caller.
        void* num3 = Module1.@new(num2);
        if (num3 == null)
          Module1._invalid_parameter_noinfo_noreturn();
        // Rounds up with the mask that clears the low 5 bits. For a raw block at 1000: 1035 & ~31
        // = 1024. The raw 1000 is written at 1020, leaving 24 bytes between the raw and aligned
        // addresses.
        void* aligned = (void*) ((uint) num3 + 35U & 4294967264U);
        *(int*) ((nint) aligned - 4) = (int) num3;
        return aligned;
      }
      // Unaligned path: the pointer from new is returned as is, with no header.
      void* num = Module1.@new(num1);
      if (num == null)
        Module1._invalid_parameter_noinfo_noreturn();
      return num;
    }

    /// <summary>
    /// Frees a block from Allocate. The same count and size must be passed, because their product
    /// decides whether a raw-pointer header sits below _Ptr. A mismatch in either direction would
    /// free the wrong address.
    /// </summary>
    internal static void Deallocate(void* _Ptr, uint _Count, uint _Sz)
    {
      // Repeats Allocate's overflow test so the size product below cannot wrap.
      if (_Count > uint.MaxValue / _Sz)
        Module1._invalid_parameter_noinfo_noreturn();
      // At 4096 bytes and above the block is expected to carry the aligned-allocation header.
      if (4096U <= _Count * _Sz)
      {
        // An aligned block always has its low 5 bits clear, so a pointer that is not a multiple of
        // 32 cannot have come from the aligned path.
        if (((nint) _Ptr & 31) != 0)
          Module1._invalid_parameter_noinfo_noreturn();
        // Reads back the raw address stored 4 bytes below. In the Allocate example, _Ptr 1024
        // gives 1000.
        uint num = (uint) *(int*) ((nint) _Ptr - 4);
        // The raw address must lie below the aligned one. The gap must then be at least 4 bytes
        // for the header and at most 35, the most Allocate can add. In the example the gap is 24.
        if (num >= (uint) _Ptr)
          Module1._invalid_parameter_noinfo_noreturn();
        uint val1_1 = (uint) ((nint) _Ptr - (int) num);
        if (4U > val1_1)
          Module1._invalid_parameter_noinfo_noreturn();
        if (val1_1 > 35U)
          Module1._invalid_parameter_noinfo_noreturn();
        // Switches to the raw block so delete receives the pointer that new returned.
        _Ptr = (void*) num;
      }
      // For small blocks this is the pointer Allocate returned directly.
      Module1.delete(_Ptr);
    }

    internal static void Noop()
    {
    }

    /// <summary>
    /// The onRemove callbacks each forward one event pointer to its matching native clear function
    /// and add no checks of their own.
    /// </summary>
    internal static void onRemoveDiscoverData(DiscoverEvent* e) => Module1.clearDiscoverEvent(e);

    internal static void onRemoveFingerPrintData(FingerPrintEvent* e) => Module1.clearFingerPrintEvent(e);

    internal static void onRemoveMulticastCmdData(MulticastCmdEvent* e) => Module1.clearMulticastCmdEvent(e);

    internal static void onRemoveBroadcasterData(MulticastMsg* e) => Module1.clearMulticastMsg(e);

    internal static void onRemoveDeviceCmdData(DeviceCmdEvent* e) => Module1.clearDeviceCmdEvent(e);

    /// <summary>
    /// Frees the two arrays owned by a GUI event, but only when the event kind in its first int is
    /// 14 or 50; every other kind is left untouched. Each slot is zeroed after it is freed, so
    /// calling this twice on the same event frees nothing the second time.
    /// </summary>
    internal static void clearGUIEvent(GUIEvent* e)
    {
      int num1 = *(int*) e;
      if (num1 != 14 && num1 != 50)
        return;
      // The array pointer is stored as a 32-bit value at offset 8; a zero value means no array is
      // attached.
      uint data = (uint) *(int*) ((IntPtr) unchecked ((long) e + 8L));
      if (data != 0U)
      {
        Module1.DeleteArray((void*) data);
        *(int*) ((IntPtr) unchecked ((long) e + 8L)) = 0;
      }
      // The second owned array pointer sits at offset 88 and follows the same zero-means-empty
      // rule.
      uint num2 = (uint) *(int*) ((IntPtr) unchecked ((long) e + 88L));
      if (num2 == 0U)
        return;
      Module1.DeleteArray((void*) num2);
      *(int*) ((IntPtr) unchecked ((long) e + 88L)) = 0;
    }

    /// <summary>
    /// Converts a native GUI event into a managed GUIMessage. If that works, it raises CoreEvent on
    /// the comm class whose handle slot sits at offset 404 of the core. It returns 1 only when the
    /// event was raised, and 0 when marshalling fails or yields null.
    /// </summary>
    internal static int RaiseCoreEvent(CommunicationCore* d, GUIEvent* msg)
    {
      Shared.GUIMessage localGuiMessage = (Shared.GUIMessage) null;
      int num = 0;
      if (RalriRex.RenmeRelCommClass.marshalAsCoreMessageManaged(msg, ref localGuiMessage) && localGuiMessage != null)
      {
        // The slot at offset 404 is read as a GCHandle by GetCommClass; it must hold a live handle
        // by the time events arrive.
        Module1.GetCommClass((bt*) ((nint) d + 404)).raise_CoreEvent(localGuiMessage);
        num = 1;
      }
      return num;
    }

    /// <summary>
    /// Thread entry point taking the core as its parameter. Null returns 0 at once; otherwise it
    /// runs ix on the core and returns 1 once ix returns.
    /// </summary>
    internal static uint CommunicationThreadProc(void* pParam)
    {
      if (pParam == null)
        return 0;
      Module1.ix((CommunicationCore*) pParam);
      return 1;
    }

    internal static void Destroy(std.av* d)
    {
    }

    internal static void Destroy(std.aw* d)
    {
    }

    internal static void Destroy(std.ax* d)
    {
    }

    internal static void Destroy(std.bf* d)
    {
    }

    /// <summary>
    /// Removes the front element by bookkeeping only: the count at offset 16 drops by one and the
    /// start offset at 12 moves forward. For example, count 3 and offset 5 become count 2 and
    /// offset 6. Emptying the queue resets the offset to 0. The element itself is not destroyed,
    /// and the queue must not be empty on entry, since the count is decremented unconditionally.
    /// </summary>
    internal static void PopFront(std.bi* d)
    {
      int* count = (int*) ((nint) d + 16);
      int* offset = (int*) ((nint) d + 12);
      *count = *count - 1;
      if (*count == 0)
        *offset = 0;
      else
        *offset = *offset + 1;
    }

    internal static void Destroy(std.bm* d)
    {
    }

    /// <summary>
    /// The first 32-bit field holds a GCHandle value; the object it targets is returned cast to
    /// RenmeRelCommClass, so a target of another type throws InvalidCastException.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static RalriRex.RenmeRelCommClass GetCommClass(bt* d)
    {
      IntPtr h = new IntPtr(*(int*) d);
      return (RalriRex.RenmeRelCommClass) ((GCHandle) h).Target;
    }

    /// <summary>
    /// Frees the GCHandle in the first field and zeroes the field, so GetCommClass must not be
    /// called on this slot until a new handle is stored.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void FreeCommClass(bt* d)
    {
      IntPtr h = new IntPtr(*(int*) d);
      ((GCHandle) h).Free();
      *(int*) d = 0;
    }

    /// <summary>
    /// The struct begins with a critical section, and its element count sits at offset 40. The
    /// count is read while the section is held, so the answer reflects a consistent moment. The
    /// result is 1 for empty and 0 otherwise, and it can be stale as soon as the lock is released.
    /// </summary>
    internal static int IsQueueEmpty(ao* d)
    {
      Module1.EnterCriticalSection((_RTL_CRITICAL_SECTION*) d);
      bool flag = *(int*) ((IntPtr) unchecked ((long) d + 40L)) == 0;
      Module1.LeaveCriticalSection((_RTL_CRITICAL_SECTION*) d);
      return !flag ? 0 : 1;
    }

    /// <summary>
    /// Same layout and locking as the other IsQueueEmpty overloads: critical section at offset 0,
    /// count at offset 40.
    /// </summary>
    internal static int IsQueueEmpty(ar* d)
    {
      Module1.EnterCriticalSection((_RTL_CRITICAL_SECTION*) d);
      bool flag = *(int*) ((IntPtr) unchecked ((long) d + 40L)) == 0;
      Module1.LeaveCriticalSection((_RTL_CRITICAL_SECTION*) d);
      return !flag ? 0 : 1;
    }

    internal static int IsQueueEmpty(al* d)
    {
      Module1.EnterCriticalSection((_RTL_CRITICAL_SECTION*) d);
      bool flag = *(int*) ((IntPtr) unchecked ((long) d + 40L)) == 0;
      Module1.LeaveCriticalSection((_RTL_CRITICAL_SECTION*) d);
      return !flag ? 0 : 1;
    }

    internal static int IsQueueEmpty(az* d)
    {
      Module1.EnterCriticalSection((_RTL_CRITICAL_SECTION*) d);
      bool flag = *(int*) ((IntPtr) unchecked ((long) d + 40L)) == 0;
      Module1.LeaveCriticalSection((_RTL_CRITICAL_SECTION*) d);
      return !flag ? 0 : 1;
    }

    /// <summary>
    /// Copies only the first 32-bit field from d into e and returns e, so the target must need
    /// nothing beyond that field.
    /// </summary>
    internal static std.ab* CopyIterator(std.cc* d, std.ab* e)
    {
      *(int*) e = *(int*) d;
      return e;
    }

    internal static void Destroy(std.cd* d)
    {
    }

    internal static void Destroy(std.ce* d)
    {
    }

    internal static void Destroy(std.cf* d)
    {
    }

    internal static void Destroy(std.cg* d)
    {
    }

    internal static void Destroy(std.ch* d)
    {
    }

    internal static void Destroy(std.ci* d)
    {
    }

    internal static void Destroy(std.cj* d)
    {
    }

    internal static void Destroy(std.ck* d)
    {
    }

    internal static void Destroy(std.cl* d)
    {
    }

    /// <summary>
    /// Frees a single 12-byte node through its first field; 12 bytes is below 4096, so Deallocate
    /// passes it straight to delete.
    /// </summary>
    internal static void FreeNode(std.cm* d) => Module1.Deallocate(*(void**) d, 1U, 12U);

    /// <summary>
    /// Same front-removal bookkeeping as PopFront above: count at offset 16, start offset at 12,
    /// and a non-empty queue required on entry.
    /// </summary>
    internal static void PopFront(std.bo* d)
    {
      int* count = (int*) ((nint) d + 16);
      int* offset = (int*) ((nint) d + 12);
      *count = *count - 1;
      if (*count == 0)
        *offset = 0;
      else
        *offset = *offset + 1;
    }

    internal static void PopFront(std.bp* d)
    {
      int* count = (int*) ((nint) d + 16);
      int* offset = (int*) ((nint) d + 12);
      *count = *count - 1;
      if (*count == 0)
        *offset = 0;
      else
        *offset = *offset + 1;
    }

    internal static void PopFront(std.bq* d)
    {
      int* count = (int*) ((nint) d + 16);
      int* offset = (int*) ((nint) d + 12);
      *count = *count - 1;
      if (*count == 0)
        *offset = 0;
      else
        *offset = *offset + 1;
    }

    internal static void PopFront(std.bs* d)
    {
      int* count = (int*) ((nint) d + 16);
      int* offset = (int*) ((nint) d + 12);
      *count = *count - 1;
      if (*count == 0)
        *offset = 0;
      else
        *offset = *offset + 1;
    }

    /// <summary>
    /// Replaces the comm class held through the handle slot. If the new object is the one already
    /// held, nothing happens. Otherwise the current object is disposed and the new one is stored in
    /// the same GCHandle, which stays allocated throughout.
    /// </summary>
    internal static void ResetCommClass(
      msclr.bh* d,
      RalriRex.RenmeRelCommClass _new_ptr)
    {
      // The reference check comes first so that passing the current object does not dispose the
      // object about to be kept.
      if ((object) Module1.GetCommClass((bt*) d) == (object) _new_ptr)
        return;
      if (Module1.GetCommClass((bt*) d) != null)
      {
        // The old object is cast to IDisposable, so it must implement that interface or the cast
        // throws InvalidCastException before the new object is stored.
        object obj = (object) Module1.GetCommClass((bt*) d);
        if (obj != null)
          ((IDisposable) obj).Dispose();
      }
      Module1.SetCommClass((bt*) d, _new_ptr);
    }

    /// <summary>
    /// Frees the 8-byte object that the first field points to, then zeroes the field so a second
    /// call passes null to delete.
    /// </summary>
    internal static void ReleaseProxy(std.bu* d)
    {
      Module1.Deallocate(*(void**) d, 1U, 8U);
      *(int*) d = 0;
    }

    /// <summary>
    /// Drops the last element by bookkeeping only: the count at offset 16 falls by one, and the
    /// start offset at 12 resets to 0 once the queue is empty. For example, count 1 and offset 7
    /// become count 0 and offset 0. The queue must not be empty on entry.
    /// </summary>
    internal static void PopBack(std.bi* d)
    {
      int* count = (int*) ((nint) d + 16);
      *count = *count - 1;
      if (*count != 0)
        return;
      *(int*) ((nint) d + 12) = 0;
    }

    internal static void ReleaseProxy(std.bv* d)
    {
      Module1.Deallocate(*(void**) d, 1U, 8U);
      *(int*) d = 0;
    }

    internal static void PopBack(std.bj* d)
    {
      int* count = (int*) ((nint) d + 16);
      *count = *count - 1;
      if (*count != 0)
        return;
      *(int*) ((nint) d + 12) = 0;
    }

    /// <summary>
    /// Front removal for this queue type, with the same offsets and non-empty precondition as the
    /// other PopFront overloads.
    /// </summary>
    internal static void PopFront(std.bj* d)
    {
      int* count = (int*) ((nint) d + 16);
      int* offset = (int*) ((nint) d + 12);
      *count = *count - 1;
      if (*count == 0)
        *offset = 0;
      else
        *offset = *offset + 1;
    }

    internal static void ReleaseProxy(std.bx* d)
    {
      Module1.Deallocate(*(void**) d, 1U, 8U);
      *(int*) d = 0;
    }

    internal static void ReleaseProxy(std.ca* d)
    {
      Module1.Deallocate(*(void**) d, 1U, 8U);
      *(int*) d = 0;
    }

    internal static void PopBack(std.bk* d)
    {
      int* count = (int*) ((nint) d + 16);
      *count = *count - 1;
      if (*count != 0)
        return;
      *(int*) ((nint) d + 12) = 0;
    }

    internal static void PopBack(std.bl* d)
    {
      int* count = (int*) ((nint) d + 16);
      *count = *count - 1;
      if (*count != 0)
        return;
      *(int*) ((nint) d + 12) = 0;
    }

    internal static void Destroy(std.da* d)
    {
    }

    internal static void Destroy(std.db* d)
    {
    }

    internal static void Destroy(std.dc* d)
    {
    }

    internal static void Destroy(std.dd* d)
    {
    }

    internal static void Destroy(std.de* d)
    {
    }

    /// <summary>
    /// Frees the pointed-to 8-byte object and clears the pointer field, as the other ReleaseProxy
    /// overloads do.
    /// </summary>
    internal static void ReleaseProxy(std.ct* d)
    {
      Module1.Deallocate(*(void**) d, 1U, 8U);
      *(int*) d = 0;
    }

    /// <summary>
    /// Back removal with the same count and offset fields as the other PopBack overloads.
    /// </summary>
    internal static void PopBack(std.bo* d)
    {
      int* count = (int*) ((nint) d + 16);
      *count = *count - 1;
      if (*count != 0)
        return;
      *(int*) ((nint) d + 12) = 0;
    }

    internal static void ReleaseProxy(std.cu* d)
    {
      Module1.Deallocate(*(void**) d, 1U, 8U);
      *(int*) d = 0;
    }

    internal static void PopBack(std.bp* d)
    {
      int* count = (int*) ((nint) d + 16);
      *count = *count - 1;
      if (*count != 0)
        return;
      *(int*) ((nint) d + 12) = 0;
    }

    internal static void ReleaseProxy(std.cv* d)
    {
      Module1.Deallocate(*(void**) d, 1U, 8U);
      *(int*) d = 0;
    }

    internal static void PopBack(std.bq* d)
    {
      int* count = (int*) ((nint) d + 16);
      *count = *count - 1;
      if (*count != 0)
        return;
      *(int*) ((nint) d + 12) = 0;
    }

    internal static void ReleaseProxy(std.cw* d)
    {
      Module1.Deallocate(*(void**) d, 1U, 8U);
      *(int*) d = 0;
    }

    internal static void PopBack(std.br* d)
    {
      int* count = (int*) ((nint) d + 16);
      *count = *count - 1;
      if (*count != 0)
        return;
      *(int*) ((nint) d + 12) = 0;
    }

    internal static void ReleaseProxy(std.cx* d)
    {
      Module1.Deallocate(*(void**) d, 1U, 8U);
      *(int*) d = 0;
    }

    internal static void PopBack(std.bs* d)
    {
      int* count = (int*) ((nint) d + 16);
      *count = *count - 1;
      if (*count != 0)
        return;
      *(int*) ((nint) d + 12) = 0;
    }

    /// <summary>
    /// Points the existing GCHandle in the first field at t without allocating or freeing anything,
    /// so the slot must already hold a live handle. A null t keeps the handle but drops its target.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static bt* SetCommClass(bt* d, RalriRex.RenmeRelCommClass t)
    {
      IntPtr h = new IntPtr(*(int*) d);
      ((GCHandle) h).Target = (object) t;
      return d;
    }

    /// <summary>
    /// Empty body; calling it has no effect.
    /// </summary>
    internal static void Noop2()
    {
    }

    /// <summary>
    /// Copies the first 32-bit field of d into e and returns e.
    /// </summary>
    internal static std.ae* CopyIterator(std.ab* d, std.ae* e)
    {
      *(int*) e = *(int*) d;
      return e;
    }

    /// <summary>
    /// Moves the pointers in [_First, _Last) to _Dest and returns the position just after the last
    /// one moved. The byte count is the address difference, so three 4-byte pointers move 12 bytes
    /// and the result is _Dest + 12. memmove allows the ranges to overlap.
    /// </summary>
    internal static GUIEvent** MoveRange(GUIEvent** _First, GUIEvent** _Last, GUIEvent** _Dest)
    {
      uint num = (uint) ((nint) _Last - (nint) _First);
      Module1.memmove((void*) _Dest, (void*) _First, num);
      return (GUIEvent**) ((nint) _Dest + (int) num);
    }

    /// <summary>
    /// Same range move for another pointer type; the ranges may overlap and the result is _Dest
    /// advanced by the byte count.
    /// </summary>
    internal static DeviceCmdManagerData** MoveRange(
      DeviceCmdManagerData** _First,
      DeviceCmdManagerData** _Last,
      DeviceCmdManagerData** _Dest)
    {
      uint num = (uint) ((nint) _Last - (nint) _First);
      Module1.memmove((void*) _Dest, (void*) _First, num);
      return (DeviceCmdManagerData**) ((nint) _Dest + (int) num);
    }

    internal static FingerprintInfoMsg** MoveRange(
      FingerprintInfoMsg** _First,
      FingerprintInfoMsg** _Last,
      FingerprintInfoMsg** _Dest)
    {
      uint num = (uint) ((nint) _Last - (nint) _First);
      Module1.memmove((void*) _Dest, (void*) _First, num);
      return (FingerprintInfoMsg**) ((nint) _Dest + (int) num);
    }

    internal static DiscoverdDeviceInfoMsg** MoveRange(
      DiscoverdDeviceInfoMsg** _First,
      DiscoverdDeviceInfoMsg** _Last,
      DiscoverdDeviceInfoMsg** _Dest)
    {
      uint num = (uint) ((nint) _Last - (nint) _First);
      Module1.memmove((void*) _Dest, (void*) _First, num);
      return (DiscoverdDeviceInfoMsg**) ((nint) _Dest + (int) num);
    }

    internal static DeviceCmdEvent** MoveRange(DeviceCmdEvent** _First, DeviceCmdEvent** _Last, DeviceCmdEvent** _Dest)
    {
      uint num = (uint) ((nint) _Last - (nint) _First);
      Module1.memmove((void*) _Dest, (void*) _First, num);
      return (DeviceCmdEvent**) ((nint) _Dest + (int) num);
    }

    internal static FingerPrintEvent** MoveRange(
      FingerPrintEvent** _First,
      FingerPrintEvent** _Last,
      FingerPrintEvent** _Dest)
    {
      uint num = (uint) ((nint) _Last - (nint) _First);
      Module1.memmove((void*) _Dest, (void*) _First, num);
      return (FingerPrintEvent**) ((nint) _Dest + (int) num);
    }

    internal static MulticastCmdEvent** MoveRange(
      MulticastCmdEvent** _First,
      MulticastCmdEvent** _Last,
      MulticastCmdEvent** _Dest)
    {
      uint num = (uint) ((nint) _Last - (nint) _First);
      Module1.memmove((void*) _Dest, (void*) _First, num);
      return (MulticastCmdEvent**) ((nint) _Dest + (int) num);
    }

    /// <summary>
    /// Overlap-tolerant pointer move like the other MoveRange overloads.
    /// </summary>
    internal static DiscoverEvent** MoveRange(DiscoverEvent** _First, DiscoverEvent** _Last, DiscoverEvent** _Dest)
    {
      uint num = (uint) ((nint) _Last - (nint) _First);
      Module1.memmove((void*) _Dest, (void*) _First, num);
      return (DiscoverEvent**) ((nint) _Dest + (int) num);
    }

    internal static void Destroy(std.eb* d)
    {
    }

    /// <summary>
    /// Pointer range move like the overloads above, returning the end of the destination range.
    /// </summary>
    internal static FWRecord** MoveRange(FWRecord** _First, FWRecord** _Last, FWRecord** _Dest)
    {
      uint num = (uint) ((nint) _Last - (nint) _First);
      Module1.memmove((void*) _Dest, (void*) _First, num);
      return (FWRecord**) ((nint) _Dest + (int) num);
    }

    /// <summary>
    /// The Admin, Mock and Log helpers expose managed singleton state to native callers as 1 or 0
    /// instead of bool.
    /// </summary>
    internal static int AdminMan_IsInfiniteTimeout() => Shared.AdminSettingsManager.Instance.InfiniteTimeout ? 1 : 0;

    internal static int AdminMan_IsDisableAsync() => Shared.AdminSettingsManager.Instance.DisableAsync ? 1 : 0;

    internal static int MockMan_IsLoaded() => Shared.MockManager.Instance.IsLoaded ? 1 : 0;

    /// <summary>
    /// Does nothing when no LogManager instance exists. Otherwise it logs a fixed event code with
    /// the ID, return value, attempt and level, and leaves the remaining arguments null or zero.
    /// </summary>
    internal static void LogMan_LogDisconnect(uint _ID, uint _ret, byte _attempt, int _lv)
    {
      Shared.LogManager instance = Shared.LogManager.Instance;
      if (instance == null)
        return;
      instance.Log((ushort) 32825, (int) _ID, _ret, _attempt, _lv, (object) null, 0, (object) null, (string) null, (byte[]) null);
    }

    /// <summary>
    /// Same null guard as LogMan_LogDisconnect; logs a different fixed event code with only the ID
    /// filled in.
    /// </summary>
    internal static void LogMan_LogThreadDeath(uint _ID)
    {
      Shared.LogManager instance = Shared.LogManager.Instance;
      if (instance == null)
        return;
      instance.Log((ushort) 32853, (int) _ID, 0U, (byte) 0, 0, (object) null, 0, (object) null, (string) null, (byte[]) null);
    }

    /// <summary>
    /// Native callers pass bCanBeZero as an int, and only exactly 1 counts as true. For example, 2
    /// is passed on as false.
    /// </summary>
    internal static int IsDeviceIDCompatible(
      FirmwareType _fwtype,
      int dev_manID,
      int SW_manID,
      int bCanBeZero)
    {
      return Shared.Utility.IsDeviceIDCompatible(_fwtype, dev_manID, SW_manID, bCanBeZero == 1) ? 1 : 0;
    }

    /// <summary>
    /// Reads exactly four bytes from _IP into a managed array, so the caller must provide at least
    /// four readable bytes. Returns 1 or 0 from Utility.isValidIP.
    /// </summary>
    internal static int isValidIP(byte* _IP)
    {
      return Shared.Utility.isValidIP(new byte[4]
      {
        *_IP,
        *(byte*) ((nint) _IP + 1),
        *(byte*) ((nint) _IP + 2),
        *(byte*) ((nint) _IP + 3)
      }) ? 1 : 0;
    }

    /// <summary>
    /// Linear search returning 1 on the first match and 0 otherwise. A null vector, a zero length
    /// or a negative length all return 0 without reading memory.
    /// </summary>
    internal static int FindDataInVect(uint val, uint* vect, int len)
    {
      if (vect == null || len == 0)
        return 0;
      for (int index = 0; index < len; ++index)
      {
        if (vect[index] == val)
          return 1;
      }
      return 0;
    }

    /// <summary>
    /// These throw helpers never return normally. The nested form keeps both the original load
    /// failure and the later cleanup failure.
    /// </summary>
    internal static void ThrowNestedLoadException(System.Exception innerException, System.Exception nestedException) => throw new b.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", (Exception) innerException, (Exception) nestedException);

    internal static void ThrowLoadException(string errorMessage) => throw new b.ModuleLoadException(errorMessage);

    internal static void ThrowLoadException(string errorMessage, System.Exception innerException) => throw new b.ModuleLoadException(errorMessage, (Exception) innerException);

    /// <summary>
    /// Adds the handler to ModuleUninitializer; InitializeUnloadEvents registers DomainUnload
    /// through here.
    /// </summary>
    internal static void RegisterUnloadHandler(EventHandler handler) => b.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);

    /// <summary>
    /// Builds a Guid from the native 16-byte layout: a 4-byte field, two 2-byte fields, then 8
    /// single bytes, each read in the machine's own byte order.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static Guid ToGuid(_GUID* guid) => new Guid((uint) *(int*) guid, *(ushort*) ((nint) guid + 4), *(ushort*) ((nint) guid + 6), *(byte*) ((nint) guid + 8), *(byte*) ((nint) guid + 9), *(byte*) ((nint) guid + 10), *(byte*) ((nint) guid + 11), *(byte*) ((nint) guid + 12), *(byte*) ((nint) guid + 13), *(byte*) ((nint) guid + 14), *(byte*) ((nint) guid + 15));

    /// <summary>
    /// True when the stored DllMain reason is above 1. DLL_PROCESS_DETACH (0) and
    /// DLL_PROCESS_ATTACH (1) therefore give false, while thread attach (2) and detach (3) give
    /// true.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code() => (__scrt_native_dllmain_reason > 1U ? 1 : 0) != 0;

    /// <summary>
    /// Returns 0 and has no effect apart from the GC.KeepAlive call.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static int EmptyDomainCallback(void* cookie)
    {
      GC.KeepAlive((object) int.MaxValue);
      return 0;
    }

    [System.Security.SecuritySafeCritical]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool NeedsNativeInit()
    {
      int num;
      // Native init is needed when se() holds and hd is false, or when sf() holds, hk is false and
      // the native startup state is still uninitialized. && binds tighter than ||, so the
      // startup-state check applies only to the second case.
      if (Module1.se() && !Module1.hd || Module1.sf() && !Module1.hk && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized)
        num = 1;
      else
        num = 0;
      return num != 0;
    }

    /// <summary>
    /// Returns the value of hb as a bool marshalled as one byte.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool GetNativeInitFlag() => Module1.hb;

    /// <summary>
    /// These Reset methods return each domain field to its starting value, 0, false or NotStarted.
    /// </summary>
    internal static void ResetDomainInitialized() => Module1.domainInitialized = 0;

    internal static void ResetDomainUninitialized() => Module1.domainUninitialized = 0;

    internal static void ResetDomainFlag() => Module1.domainFlag = false;

    internal static void ResetDomainProgress4() => Module1.domainProgress4 = b.Progress.NotStarted;

    internal static void ResetDomainProgress3() => Module1.domainProgress3 = b.Progress.NotStarted;

    internal static void ResetDomainProgress1() => Module1.domainProgress1 = b.Progress.NotStarted;

    internal static void ResetDomainProgress2() => Module1.domainProgress2 = b.Progress.NotStarted;

    /// <summary>
    /// Stores the stage message before calling si(), so a failure inside si() is reported with this
    /// text by InitializeLanguageSupport.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static void InitializeDefaultDomain(b.LanguageSupport* d)
    {
      Module1.SetHandleString((ei*) d, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
      Module1.si();
    }

    /// <summary>
    /// Sets its stage message first, then registers DomainUnload, so a registration failure reports
    /// this stage.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void InitializeUnloadEvents(b.LanguageSupport* d)
    {
      Module1.SetHandleString((ei*) d, "The C++ module failed to load during registration for the unload events.\n");
      Module1.RegisterUnloadHandler(new EventHandler(Module1.DomainUnload));
    }

    [System.Security.SecurityCritical]
    internal static void RunAppExitCallback() => Module1._app_exit_callback();

    /// <summary>
    /// Runs _exit_callback and clears hd. If hh is set, it also runs _cexit, returns the native
    /// startup state to uninitialized and clears hh. It always clears hk and returns 0.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static int OnNativeExit(void* cookie)
    {
      Module1._exit_callback();
      Module1.hd = false;
      if (Module1.hh)
      {
        Module1._cexit();
        Module1.__scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
        Module1.hh = false;
      }
      Module1.hk = false;
      return 0;
    }

    /// <summary>
    /// Runs only after domainInitialized is set, and then only once, because Interlocked.Exchange
    /// lets just the first caller see 0. It decrements the shared load counter and always runs the
    /// app exit callback. sz() runs only when that decrement reaches 0.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    internal static void DomainUnload(object _param0, EventArgs _param1)
    {
      if (Module1.domainInitialized == 0 || Interlocked.Exchange(ref Module1.domainUninitialized, 1) != 0)
        return;
      bool flag = Interlocked.Decrement(ref Module1.he) == 0;
      Module1.RunAppExitCallback();
      if (!flag)
        return;
      Module1.sz();
    }

    /// <summary>
    /// Undoes the counter increment made by InitializeLanguageSupport and runs the same exit steps
    /// as DomainUnload. An exception thrown here is wrapped together with the original failure in a
    /// nested load exception.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static void CleanupOnFailure(b.LanguageSupport* d, System.Exception innerException)
    {
      try
      {
        bool flag = Interlocked.Decrement(ref Module1.he) == 0;
        Module1.RunAppExitCallback();
        if (!flag)
          return;
        Module1.sz();
      }
      catch (Exception ex)
      {
        Module1.ThrowNestedLoadException(innerException, ex);
      }
    }

    /// <summary>
    /// Gives the LanguageSupport a fresh GCHandle with a null target in its first field; every
    /// SetHandleString and GetHandleString on it depends on this having run first.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static b.LanguageSupport* ConstructLanguageSupport(b.LanguageSupport* d)
    {
      Module1.AllocStringHandle((ei*) d);
      return d;
    }

    /// <summary>
    /// Frees the stage-message handle; the structure must not be used for messages afterwards.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static void DestroyLanguageSupport(b.LanguageSupport* d) => Module1.FreeStringHandle((ei*) d);

    /// <summary>
    /// Sets the generic failure message, increments the load counter, then runs sw(d), which may
    /// overwrite the message with later stage text. On any exception it undoes the increment only
    /// if it happened. It then throws a load exception carrying whichever stage message was set
    /// last.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static void InitializeLanguageSupport(b.LanguageSupport* d)
    {
      bool flag = false;
      RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
        Module1.SetHandleString((ei*) d, "The C++ module failed to load.\n");
        RuntimeHelpers.PrepareConstrainedRegions();
        // The increment sits in the finally of an empty try inside a constrained region, so it and
        // the flag assignment run together. Cleanup then knows exactly whether a decrement is
        // owed.
        try
        {
        }
        finally
        {
          Interlocked.Increment(ref Module1.he);
          flag = true;
        }
        Module1.sw(d);
      }
      catch (Exception ex)
      {
        // Without the flag, a failure before the increment would decrement a counter this call
        // never raised.
        if (flag)
          Module1.CleanupOnFailure(d, ex);
        // The message reflects the last stage reached, so a failure inside InitializeUnloadEvents
        // reports that stage, not the generic text.
        Module1.ThrowLoadException(Module1.GetHandleString((ei*) d), ex);
      }
    }

    /// <summary>
    /// Returns the GCHandle target in the first field cast to string; null until a stage message
    /// has been stored.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static string GetHandleString(ei* d)
    {
      IntPtr h = new IntPtr(*(int*) d);
      return (string) ((GCHandle) h).Target;
    }

    /// <summary>
    /// Changes only the target of the existing handle; nothing is allocated, so it is only valid
    /// after AllocStringHandle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static ei* SetHandleString(ei* d, string t)
    {
      IntPtr h = new IntPtr(*(int*) d);
      ((GCHandle) h).Target = (object) t;
      return d;
    }

    /// <summary>
    /// Frees the handle and zeroes the field, so a later GetHandleString on this structure must not
    /// be attempted.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void FreeStringHandle(ei* d)
    {
      IntPtr h = new IntPtr(*(int*) d);
      ((GCHandle) h).Free();
      *(int*) d = 0;
    }

    /// <summary>
    /// Allocates a normal handle with a null target and stores its value as a 32-bit int in the
    /// first field, the form the other handle helpers read back.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static ei* AllocStringHandle(ei* d)
    {
      IntPtr num = (IntPtr) GCHandle.Alloc((object) null);
      *(int*) d = (int) num.ToPointer();
      return d;
    }

    /// <summary>
    /// Returns the lock's GCHandle boxed as a ValueType, or null when lockHandle is null.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static ValueType GetLockHandle()
    {
      if (Module1.lockHandle == null)
        return (ValueType) null;
      IntPtr intPtr = new IntPtr(Module1.lockHandle);
      return (ValueType) GCHandle.FromIntPtr(intPtr);
    }

    /// <summary>
    /// Clears lockHandle before handing the new object to tm(), so no stale handle value remains
    /// while the new lock is set.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void SetLockObject(object value)
    {
      Module1.lockHandle = (void*) null;
      Module1.tm(value);
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsLockCreated() => (Module1.tn() == null ? 0 : 1) != 0;

    /// <summary>
    /// Creates a lock object on first use and restarts the count from 0 before counting this
    /// reference. With no lock, the count ends at 1; with an existing lock at count 2, it becomes
    /// 3.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void AddLockRef()
    {
      if (!Module1.IsLockCreated())
      {
        Module1.SetLockObject(new object());
        Module1.lockRefCount = 0;
      }
      Module1.lockRefCount = Module1.lockRefCount + 1;
    }

    /// <summary>
    /// Drops one reference and calls to() when the count reaches exactly 0. Each call must match an
    /// earlier AddLockRef, or the count goes negative and to() is skipped.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void ReleaseLockRef()
    {
      Module1.lockRefCount = Module1.lockRefCount - 1;
      if (Module1.lockRefCount != 0)
        return;
      Module1.to();
    }

    /// <summary>
    /// Adds a reference and reports whether a lock now exists; every call must be balanced by
    /// ReleaseLock, even when the result is false.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool AcquireLock()
    {
      Module1.AddLockRef();
      return Module1.IsLockCreated();
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void ReleaseLock() => Module1.ReleaseLockRef();

    /// <summary>
    /// Once the lock is acquired, allocates 128 bytes for 32 four-byte slots and stores the start
    /// in encoded form. End is set equal to start for an empty list and the capacity to 32. Returns
    /// 1 on that path and 0 when the lock is not available.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static int _initatexit_m()
    {
      bool num1 = true;
      int num2 = 0;
      if (Module1.AcquireLock() == num1)
      {
        // AllocHGlobal throws OutOfMemoryException on failure, so a null start is never stored
        // here.
        IntPtr num3 = Marshal.AllocHGlobal(128);
        Module1.hu = (delegate*<void>*) Module1.EncodePointer(num3.ToPointer());
        Module1.hy = Module1.hu;
        Module1.hv = 32U;
        num2 = 1;
      }
      return num2;
    }

    /// <summary>
    /// Builds the app-domain exit list the same way as _initatexit_m: 128 bytes, encoded start, end
    /// equal to start, 32 slots. The return value is 1 whether or not the lock was obtained.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static int _initatexit_app_domain()
    {
      bool num = true;
      if (Module1.AcquireLock() == num)
      {
        IntPtr num1 = Marshal.AllocHGlobal(128);
        Module1.__onexitbegin_app_domain = (delegate*<void>*) Module1.EncodePointer(num1.ToPointer());
        Module1.__onexitend_app_domain = Module1.__onexitbegin_app_domain;
        Module1.__exit_list_size_app_domain = 32U;
      }
      return 1;
    }

    /// <summary>
    /// Module containing b.ThisModule; ResolveFunctionPointer resolves tokens against this module
    /// only.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle() => typeof (b.ThisModule).Module.ModuleHandle;

    /// <summary>
    /// Treats the pointer value as a metadata method token. The token is resolved against this
    /// module's handle, and the native entry point of the resulting method is returned as a
    /// function pointer. A value that is not a valid token in this module makes ResolveMethodHandle
    /// throw.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
      IntPtr functionPointer = Module1.GetThisModuleHandle().ResolveMethodHandle((int) (void*) methodToken).GetFunctionPointer();
      return (delegate*<void*>) functionPointer.ToPointer();
    }
}
