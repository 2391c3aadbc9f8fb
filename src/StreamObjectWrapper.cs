using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;

namespace RalroZo.SaveToOldStreamTool
{
    /// <summary>
    /// System stream to IStream wrapper class
    /// After an object of this class does its job it must be freed (call the Finalize method) to prevent resource leaks.
    /// </summary>
    public class StreamObjectWrapper : System.Runtime.InteropServices.UCOMIStream
    {
        /// <summary>
        /// The target of every write. It is supplied by the caller and never closed by this class.
        /// </summary>
        private Stream outStream;

        /// <summary>
        /// Decomission method for the OldResponseWrapper
        /// Clears the reference to the wrapped stream
        /// </summary>
        protected void Finalize()
        {
            // Only drops the reference. The wrapped stream is not flushed, closed or disposed
            // here; the caller still owns it. Any Write after this call throws
            // NullReferenceException.
            outStream = null;
        }

        public StreamObjectWrapper( Stream newStream )
        {
            // No null or CanWrite check is made here, so a bad stream only shows up on the first
            // Write.
            outStream = newStream;

        }

        /// <summary>
        /// Commit method of the IStream interface
        /// !!Not implemented in this class!!
        /// </summary>
        /// <param name="grfCommitFlags">grfCommitFlags</param>
        public void Commit(int grfCommitFlags)
        {
            // Commit always throws. Data written so far goes straight into the wrapped stream, so
            // nothing remains to commit.
            throw new NotImplementedException("Commit method is not implemented in the OldResponseWrapper class!");
        }

        /// <summary>
        /// Clone method of the IStream interface
        /// !!Not implemented in this class!!
        /// </summary>
        /// <param name="ppstm">Output stream</param>
        public void Clone(out UCOMIStream ppstm)
        {
            // The out parameter is set to null before the exception, so the caller never receives
            // a clone.
            ppstm = null;
            throw new NotImplementedException("Clone method is not implemented in the OldResponseWrapper class!");
        }

        /// <summary>
        /// LockRegion method of the IStream interface
        /// !!Not implemented in this class!!
        /// </summary>
        /// <param name="libOffset">The byte offset for the beginning of the range</param>
        /// <param name="cb">The length of the range, in bytes, to be restricted</param>
        /// <param name="dwLockType">The requested restrictions on accessing the range</param>
        public void LockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotImplementedException("LockRegion method is not implemented in the OldResponseWrapper class!");
        }

        /// <summary>
        /// Seek method of the IStream interface
        /// !!Not implemented in this class!!
        /// </summary>
        /// <param name="dlibMove">Displacement to be added to the location indicated by the dwOrigin parameter</param>
        /// <param name="dwOrigin">Origin for the displacement specified in dlibMove</param>
        /// <param name="plibNewPosition">Pointer to the new seek pointer location</param>
        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            // Seeking always throws, so only objects that save strictly forward, without rewinding
            // to patch earlier bytes, can use this wrapper.
            throw new NotImplementedException("Seek method is not implemented in the given stream type!");
        }

        /// <summary>
        /// CopyTo method of the IStream interface
        /// !!Not implemented in this class!!
        /// </summary>
        /// <param name="pstm">A reference to the destination stream</param>
        /// <param name="cb">The number of bytes to copy from the source stream</param>
        /// <param name="pcbRead">The actual number of bytes read from the source</param>
        /// <param name="pcbWritten">The actual number of bytes written to the destination</param>
        public void CopyTo(UCOMIStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            // CopyTo always throws, because it would need to read from this stream.
            throw new NotImplementedException("CopyTo method is not implemented in the OldResponseWrapper class!");
        }

        /// <summary>
        /// Revert method of the IStream interface
        /// !!Not implemented in this class!!
        /// </summary>
        public void Revert()
        {
            // Revert always throws. Bytes already passed to Write cannot be undone through this
            // wrapper.
            throw new NotImplementedException("Revert method is not implemented in the OldResponseWrapper class!");
        }

        /// <summary>
        /// Write method of the IStream interface
        /// </summary>
        /// <param name="pv">The buffer to write this stream to</param>
        /// <param name="cb">The number of bytes to write to the stream</param>
        /// <param name="pcbWritten">The number of bytes written to the stream</param>
        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            // Writes the first cb bytes of pv, always from offset 0, so cb must not exceed
            // pv.Length or the target stream throws. CanWrite is checked on every call, so a
            // stream that stops being writable mid-save fails at the next write rather than at
            // construction. After a write, cb is stored at pcbWritten unless it is null.
            if (outStream.CanWrite) outStream.Write(pv, 0, cb);
                else throw new NotSupportedException("Write method is not supported in the given stream type!");
            if (pcbWritten != IntPtr.Zero) Marshal.WriteInt32(pcbWritten, cb);
        }

        /// <summary>
        /// UnlockRegion method of the IStream interface
        /// !!Not implemented in this class!!
        /// </summary>
        /// <param name="libOffset">The byte offset for the beginning of the range</param>
        /// <param name="cb">The length of the range, in bytes, to be restricted</param>
        /// <param name="dwLockType">The requested restrictions on accessing the range</param>
        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotImplementedException("UnlockRegion method is not implemented in the OldResponseWrapper class!");
        }

        /// <summary>
        /// SetSize method of the IStream interface
        /// !!Not implemented in this class!!
        /// </summary>
        /// <param name="libNewSize">The requested new size of the stream</param>
        public void SetSize(long libNewSize)
        {
            // SetSize always throws. The wrapped stream grows only through Write.
            throw new NotImplementedException("SetSize method is not implemented in the OldResponseWrapper class!");
        }

        /// <summary>
        /// Read method of the IStream interface
        /// !!Not implemented in this class!!
        /// </summary>
        /// <param name="pv">The buffer where the read is to be written to</param>
        /// <param name="cb">The number of bytes to read from the stream</param>
        /// <param name="pcbRead">The number of bytes that were actually read from the stream</param>
        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            // Reading always throws, so objects that load from a stream cannot use this wrapper;
            // it is for saving only.
            throw new NotImplementedException("Read method is not implemented in the given stream type!");
        }

        /// <summary>
        /// Stat method of the IStream interface
        /// !!Not implemented in this class!!
        /// </summary>
        /// <param name="pstatstg">The STATSTG structure that contains information for the stream to be filled out</param>
        /// <param name="grfStatFlag">The amount of information returned by Stat</param>
        public void Stat(out System.Runtime.InteropServices.STATSTG pstatstg, int grfStatFlag)
        {
            // Stat always throws, so callers that ask for the stream size or name before writing
            // will fail.
            throw new NotImplementedException("Stat method is not implemented in the OldResponseWrapper class!");
        }
    }
}
