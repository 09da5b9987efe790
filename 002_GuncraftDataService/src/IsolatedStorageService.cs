/*
 * Reads, writes, deletes, checks and lists files in the user's domain-scoped isolated store,
 * either directly on the calling thread or as work items on the thread pool. Each Queue* method
 * raises the pending counter, fills a pooled OperationState and queues a worker. The worker runs
 * the matching synchronous method and catches any exception. It then raises the matching
 * completion delegate with that error and the caller's state, returns the state to the pool and
 * lowers the counter. Completion delegates therefore run on a pool thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using GuncraftDataService;
using System.Threading;

public sealed class IsolatedStorageService : NetworkService, IFileService
{
    /// <summary>
    /// Pool of OperationState objects reused across queued operations, locked on itself. It has no
    /// upper bound; 100 is only the starting capacity.
    /// </summary>
    private Queue<OperationState> statePool;

    /// <summary>
    /// Guards pendingCount, which BeginOperation and EndOperation change from different threads.
    /// </summary>
    private readonly object pendingLock;

    /// <summary>
    /// Number of queued operations whose worker has not finished: raised before queuing, lowered
    /// after the completion delegate returns.
    /// </summary>
    private int pendingCount;

    /// <summary>
    /// The completion delegates are changed only through the Add/Remove pairs below, and each
    /// worker reads its delegate once into a local before invoking it.
    /// </summary>
    private SaveHandler saveCompleted;

    private LoadHandler loadCompleted;

    private DeleteHandler deleteCompleted;

    private ExistsHandler existsChecked;

    private ListHandler listCompleted;

    public IsolatedStorageService()
    {
        this.statePool = new Queue<OperationState>(100);
        this.pendingLock = new object();
    }

    /// <summary>
    /// Always reports ready; the store is opened on demand by each call.
    /// </summary>
    public bool IsReady()
    {
        return true;
    }

    public bool HasPendingOperations()
    {
        lock (this.pendingLock)
        {
            return this.pendingCount > 0;
        }
    }

    /// <summary>
    /// Lock-free subscribe: combine with the value just read and swap it in only if the field still
    /// holds that value. If another thread changed it meanwhile, CompareExchange returns the newer
    /// value and the loop retries with it, so no concurrent subscription is lost. The other Add and
    /// Remove methods use the same loop.
    /// </summary>
    public void AddSaveCompleted(SaveHandler handler)
    {
        SaveHandler current = this.saveCompleted;
        SaveHandler previous;
        do
        {
            previous = current;
            SaveHandler combined = (SaveHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange<SaveHandler>(ref this.saveCompleted, combined, previous);
        }
        while ((object)current != (object)previous);
    }

    /// <summary>
    /// Same retry loop with Delegate.Remove; removing a handler that was never added leaves the
    /// invocation list unchanged.
    /// </summary>
    public void RemoveSaveCompleted(SaveHandler handler)
    {
        SaveHandler current = this.saveCompleted;
        SaveHandler previous;
        do
        {
            previous = current;
            SaveHandler remaining = (SaveHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange<SaveHandler>(ref this.saveCompleted, remaining, previous);
        }
        while ((object)current != (object)previous);
    }

    public void AddLoadCompleted(LoadHandler handler)
    {
        LoadHandler current = this.loadCompleted;
        LoadHandler previous;
        do
        {
            previous = current;
            LoadHandler combined = (LoadHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange<LoadHandler>(ref this.loadCompleted, combined, previous);
        }
        while ((object)current != (object)previous);
    }

    public void RemoveLoadCompleted(LoadHandler handler)
    {
        LoadHandler current = this.loadCompleted;
        LoadHandler previous;
        do
        {
            previous = current;
            LoadHandler remaining = (LoadHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange<LoadHandler>(ref this.loadCompleted, remaining, previous);
        }
        while ((object)current != (object)previous);
    }

    public void AddDeleteCompleted(DeleteHandler handler)
    {
        DeleteHandler current = this.deleteCompleted;
        DeleteHandler previous;
        do
        {
            previous = current;
            DeleteHandler combined = (DeleteHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange<DeleteHandler>(ref this.deleteCompleted, combined, previous);
        }
        while ((object)current != (object)previous);
    }

    public void RemoveDeleteCompleted(DeleteHandler handler)
    {
        DeleteHandler current = this.deleteCompleted;
        DeleteHandler previous;
        do
        {
            previous = current;
            DeleteHandler remaining = (DeleteHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange<DeleteHandler>(ref this.deleteCompleted, remaining, previous);
        }
        while ((object)current != (object)previous);
    }

    public void AddExistsChecked(ExistsHandler handler)
    {
        ExistsHandler current = this.existsChecked;
        ExistsHandler previous;
        do
        {
            previous = current;
            ExistsHandler combined = (ExistsHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange<ExistsHandler>(ref this.existsChecked, combined, previous);
        }
        while ((object)current != (object)previous);
    }

    public void RemoveExistsChecked(ExistsHandler handler)
    {
        ExistsHandler current = this.existsChecked;
        ExistsHandler previous;
        do
        {
            previous = current;
            ExistsHandler remaining = (ExistsHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange<ExistsHandler>(ref this.existsChecked, remaining, previous);
        }
        while ((object)current != (object)previous);
    }

    public void AddListCompleted(ListHandler handler)
    {
        ListHandler current = this.listCompleted;
        ListHandler previous;
        do
        {
            previous = current;
            ListHandler combined = (ListHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange<ListHandler>(ref this.listCompleted, combined, previous);
        }
        while ((object)current != (object)previous);
    }

    public void RemoveListCompleted(ListHandler handler)
    {
        ListHandler current = this.listCompleted;
        ListHandler previous;
        do
        {
            previous = current;
            ListHandler remaining = (ListHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange<ListHandler>(ref this.listCompleted, remaining, previous);
        }
        while ((object)current != (object)previous);
    }

    /// <summary>
    /// Opens a new handle to the user store for this domain on every call; each caller disposes it
    /// with using.
    /// </summary>
    private IsolatedStorageFile GetStore()
    {
        return IsolatedStorageFile.GetUserStoreForDomain();
    }

    /// <summary>
    /// CreateFile creates the file or truncates an existing one and hands the open stream to the
    /// callback. Both stream and store are disposed when the callback returns, so the callback must
    /// finish writing before it returns and must not keep the stream. Exceptions propagate to the
    /// caller.
    /// </summary>
    public void WriteFile(string folder, string fileName, LoadCallback callback)
    {
        using (IsolatedStorageFile isolatedStorageFile = this.GetStore())
        {
            using (IsolatedStorageFileStream stream = isolatedStorageFile.CreateFile(fileName))
            {
                callback(stream);
            }
        }
    }

    public void WriteFile(Stream source, string folder, string fileName)
    {
        // Copies from the source's current position to its end into the new file.
        this.WriteFile(folder, fileName, delegate (Stream stream) { source.CopyTo(stream); });
    }

    void IFileService.Save(string folder, string fileName, LoadCallback callback)
    {
        this.WriteFile(folder, fileName, callback);
    }

    /// <summary>
    /// FileMode.Open throws when the file does not exist; the queued read turns that into the error
    /// carried by its completion arguments.
    /// </summary>
    public void ReadFile(string folder, string fileName, LoadCallback callback)
    {
        using (IsolatedStorageFile isolatedStorageFile = this.GetStore())
        {
            using (IsolatedStorageFileStream stream = isolatedStorageFile.OpenFile(fileName, FileMode.Open))
            {
                callback(stream);
            }
        }
    }

    public void DeleteFile(string folder, string fileName)
    {
        using (IsolatedStorageFile isolatedStorageFile = this.GetStore())
        {
            // The existence check makes deleting a missing file a no-op instead of an exception.
            if (isolatedStorageFile.FileExists(fileName))
            {
                isolatedStorageFile.DeleteFile(fileName);
            }
        }
    }

    public bool FileExists(string folder, string fileName)
    {
        using (IsolatedStorageFile isolatedStorageFile = this.GetStore())
        {
            return isolatedStorageFile.FileExists(fileName);
        }
    }

    public string[] ListFiles(string folder)
    {
        using (IsolatedStorageFile isolatedStorageFile = this.GetStore())
        {
            return isolatedStorageFile.GetFileNames();
        }
    }

    public string[] ListFilesMatching(string folder, string searchPattern)
    {
        using (IsolatedStorageFile isolatedStorageFile = this.GetStore())
        {
            return isolatedStorageFile.GetFileNames(searchPattern);
        }
    }

    /// <summary>
    /// The Begin* shortcuts pass null state, so their completion arguments carry a null State.
    /// </summary>
    public void BeginWrite(string folder, string fileName, LoadCallback callback)
    {
        this.QueueWriteOperation(folder, fileName, callback, null);
    }

    public void QueueWriteOperation(string folder, string fileName, LoadCallback callback, object state)
    {
        // The counter is raised before the work item is queued, so HasPendingOperations is already
        // true when this method returns.
        this.BeginOperation();
        OperationState operation = this.AcquireState();
        operation.Folder = folder;
        operation.FileName = fileName;
        operation.Callback = callback;
        operation.State = state;
        ThreadPool.QueueUserWorkItem(new WaitCallback(this.RunWrite), operation);
    }

    public void BeginRead(string folder, string fileName, LoadCallback callback)
    {
        this.QueueReadOperation(folder, fileName, callback, null);
    }

    public void QueueReadOperation(string folder, string fileName, LoadCallback callback, object state)
    {
        this.BeginOperation();
        OperationState operation = this.AcquireState();
        operation.Folder = folder;
        operation.FileName = fileName;
        operation.Callback = callback;
        operation.State = state;
        ThreadPool.QueueUserWorkItem(new WaitCallback(this.RunRead), operation);
    }

    public void BeginDelete(string folder, string fileName)
    {
        this.QueueDeleteOperation(folder, fileName, null);
    }

    public void QueueDeleteOperation(string folder, string fileName, object state)
    {
        this.BeginOperation();
        OperationState operation = this.AcquireState();
        operation.Folder = folder;
        operation.FileName = fileName;
        operation.State = state;
        ThreadPool.QueueUserWorkItem(new WaitCallback(this.RunDelete), operation);
    }

    public void BeginExists(string folder, string fileName)
    {
        this.QueueExistsOperation(folder, fileName, null);
    }

    public void QueueExistsOperation(string folder, string fileName, object state)
    {
        this.BeginOperation();
        OperationState operation = this.AcquireState();
        operation.Folder = folder;
        operation.FileName = fileName;
        operation.State = state;
        // Runs the existence check on a pool thread. A failure leaves exists false and travels as
        // the error, so handlers should check the error before trusting the flag.
        ThreadPool.QueueUserWorkItem(new WaitCallback(delegate (object queued)
        {
            OperationState current = queued as OperationState;
            Exception error = null;
            bool exists = false;
            try
            {
                exists = this.FileExists(current.Folder, current.FileName);
            }
            catch (Exception exception)
            {
                error = exception;
            }
            ExistsEventArgs args = new ExistsEventArgs(error, exists, current.State);
            ExistsHandler handler = this.existsChecked;
            if (handler != null)
            {
                handler(this, args);
            }
            this.ReleaseState(current);
            this.EndOperation();
        }), operation);
    }

    public void BeginListAll(string folder)
    {
        this.BeginListWithState(folder, null);
    }

    public void BeginListWithState(string folder, object state)
    {
        // Lists with a pattern resolved from resources rather than one supplied by the caller.
        this.QueueListOperation(folder, ResourceStrings.ResolveString(474072418), state);
    }

    public void BeginListFolder(string folder, string searchPattern)
    {
        this.QueueListOperation(folder, searchPattern, null);
    }

    public void QueueListOperation(string folder, string searchPattern, object state)
    {
        this.BeginOperation();
        OperationState operation = this.AcquireState();
        operation.Folder = folder;
        operation.SearchPattern = searchPattern;
        operation.State = state;
        // On failure files stays null and the exception is carried in the ErrorDetails passed to
        // listCompleted.
        ThreadPool.QueueUserWorkItem(new WaitCallback(delegate (object queued)
        {
            OperationState current = queued as OperationState;
            Exception error = null;
            string[] files = null;
            try
            {
                files = this.ListFilesMatching(current.Folder, current.SearchPattern);
            }
            catch (Exception exception)
            {
                error = exception;
            }
            ErrorDetails args = new ErrorDetails(error, files, current.State);
            ListHandler handler = this.listCompleted;
            if (handler != null)
            {
                handler(this, args);
            }
            this.ReleaseState(current);
            this.EndOperation();
        }), operation);
    }

    /// <summary>
    /// Exceptions from opening the file or from the callback are caught and passed in ErrorResult,
    /// so they do not escape onto the pool thread. The handler is copied to a local so that an
    /// unsubscribe on another thread between the null check and the call cannot null it.
    /// </summary>
    private void RunWrite(object state)
    {
        OperationState operation = state as OperationState;
        Exception error = null;
        try
        {
            this.WriteFile(operation.Folder, operation.FileName, operation.Callback);
        }
        catch (Exception exception)
        {
            error = exception;
        }
        ErrorResult result = new ErrorResult(error, operation.State);
        SaveHandler handler = this.saveCompleted;
        if (handler != null)
        {
            handler(this, result);
        }
        // The state is released after the handler has run and only then does the counter drop, so
        // HasPendingOperations stays true until completion handlers have returned.
        this.ReleaseState(operation);
        this.EndOperation();
    }

    private void RunRead(object state)
    {
        OperationState operation = state as OperationState;
        Exception error = null;
        try
        {
            this.ReadFile(operation.Folder, operation.FileName, operation.Callback);
        }
        catch (Exception exception)
        {
            error = exception;
        }
        ErrorResult result = new ErrorResult(error, operation.State);
        LoadHandler handler = this.loadCompleted;
        if (handler != null)
        {
            handler(this, result);
        }
        this.ReleaseState(operation);
        this.EndOperation();
    }

    private void RunDelete(object state)
    {
        OperationState operation = state as OperationState;
        Exception error = null;
        try
        {
            this.DeleteFile(operation.Folder, operation.FileName);
        }
        catch (Exception exception)
        {
            error = exception;
        }
        ErrorResult result = new ErrorResult(error, operation.State);
        DeleteHandler handler = this.deleteCompleted;
        if (handler != null)
        {
            handler(this, result);
        }
        this.ReleaseState(operation);
        this.EndOperation();
    }

    private void BeginOperation()
    {
        lock (this.pendingLock)
        {
            this.pendingCount = this.pendingCount + 1;
        }
    }

    private void EndOperation()
    {
        lock (this.pendingLock)
        {
            this.pendingCount = this.pendingCount - 1;
        }
    }

    /// <summary>
    /// Reuses a pooled state when one is free, otherwise allocates a new one. Reset clears fields
    /// left by the previous operation, so a delete or exists call never carries an old Callback or
    /// SearchPattern.
    /// </summary>
    private OperationState AcquireState()
    {
        lock (this.statePool)
        {
            if (this.statePool.Count > 0)
            {
                OperationState operation = this.statePool.Dequeue();
                operation.Reset();
                return operation;
            }
            return new OperationState();
        }
    }

    private void ReleaseState(OperationState operation)
    {
        lock (this.statePool)
        {
            this.statePool.Enqueue(operation);
        }
    }

    /// <summary>
    /// Per-operation inputs carried from a Queue* method to its worker; only the fields that
    /// operation needs are set.
    /// </summary>
    private sealed class OperationState
    {
        public string Folder;

        public string FileName;

        public string SearchPattern;

        public LoadCallback Callback;

        public object State;

        public void Reset()
        {
            this.Folder = null;
            this.FileName = null;
            this.SearchPattern = null;
            this.Callback = null;
            this.State = null;
        }
    }
}
