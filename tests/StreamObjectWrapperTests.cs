/*
 * Tests pin down how StreamObjectWrapper adapts a .NET Stream to UCOMIStream. Write is expected to
 * append the first cb bytes of each buffer to the wrapped stream and, when given a non-zero
 * pointer, store the byte count there. Write is expected to throw NotSupportedException once the
 * stream is disposed, and every other interface member to throw NotImplementedException. Finalize
 * should drop the stream reference without closing it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace RalroZo.SaveToOldStreamTool.Tests
{
    public class StreamObjectWrapperTests
    {
        /// <summary>
        /// A caller that decommissions the wrapper through the protected Finalize method
        /// </summary>
        private class DecommissionedWrapper : StreamObjectWrapper
        {
            public DecommissionedWrapper( Stream newStream ) : base( newStream ) { }

            public void Decommission()
            {
                Finalize();
            }
        }

        [Fact]
        public void WriteSavesTheFirstBytesOfEachBufferInOrder()
        {
            MemoryStream target = new MemoryStream();
            UCOMIStream stream = new StreamObjectWrapper(target);

            IntPtr written = Marshal.AllocHGlobal(4);
            try
            {
                // Preloading -1 proves that the 2 read back below was written by Write.
                Marshal.WriteInt32(written, -1);
                // A zero pointer means the caller wants no count reported.
                stream.Write(new byte[] { 1, 2, 3 }, 3, IntPtr.Zero);
                // cb of 2 on a four-byte buffer should copy only 4 and 5.
                stream.Write(new byte[] { 4, 5, 6, 7 }, 2, written);

                Assert.Equal(2, Marshal.ReadInt32(written));
            }
            finally
            {
                Marshal.FreeHGlobal(written);
            }

            // Three bytes plus two bytes give the expected five, in call order.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, target.ToArray());
            Assert.True(target.CanWrite);
        }

        [Fact]
        public void WriteRefusesAStreamThatStopsBeingWritable()
        {
            MemoryStream target = new MemoryStream();
            UCOMIStream stream = new StreamObjectWrapper(target);
            stream.Write(new byte[] { 1 }, 1, IntPtr.Zero);

            // After disposal CanWrite is false, which the wrapper is expected to check.
            target.Dispose();

            Assert.Throws<NotSupportedException>(() => stream.Write(new byte[] { 2 }, 1, IntPtr.Zero));
        }

        [Fact]
        public void EveryOtherMemberIsNotImplemented()
        {
            UCOMIStream stream = new StreamObjectWrapper(new MemoryStream());
            // Starting clone as the stream itself lets the null check below show that Clone
            // cleared its out value before throwing.
            UCOMIStream clone = stream;
            STATSTG stat;

            Assert.Throws<NotImplementedException>(() => stream.Read(new byte[1], 1, IntPtr.Zero));
            Assert.Throws<NotImplementedException>(() => stream.Seek(0, 0, IntPtr.Zero));
            Assert.Throws<NotImplementedException>(() => stream.SetSize(0));
            Assert.Throws<NotImplementedException>(() => stream.CopyTo(clone, 0, IntPtr.Zero, IntPtr.Zero));
            Assert.Throws<NotImplementedException>(() => stream.Commit(0));
            Assert.Throws<NotImplementedException>(() => stream.Revert());
            Assert.Throws<NotImplementedException>(() => stream.LockRegion(0, 0, 0));
            Assert.Throws<NotImplementedException>(() => stream.UnlockRegion(0, 0, 0));
            Assert.Throws<NotImplementedException>(() => stream.Stat(out stat, 0));
            Assert.Throws<NotImplementedException>(() => stream.Clone(out clone));
            Assert.Null(clone);
        }

        [Fact]
        public void FinalizeDropsTheStreamWithoutClosingIt()
        {
            MemoryStream target = new MemoryStream();
            DecommissionedWrapper wrapper = new DecommissionedWrapper(target);

            wrapper.Decommission();

            // The stream is still writable, so Finalize did not close it.
            Assert.True(target.CanWrite);
            // The wrapper's stream reference is expected to be null after Finalize.
            Assert.Throws<NullReferenceException>(() => wrapper.Write(new byte[] { 1 }, 1, IntPtr.Zero));
        }
    }
}
