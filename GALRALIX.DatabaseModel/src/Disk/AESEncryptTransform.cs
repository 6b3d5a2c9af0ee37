/*
 * Encrypts data in 16-byte blocks for .NET crypto streams through the native Cryptor.EncryptBlock
 * and Cryptor.EncryptFinalBlock functions. Calls are chained: the last block written to the output
 * becomes the vector for the next call. A flag records whether any TransformBlock call has
 * happened, and that decides whether an empty final call still reaches the native final-block
 * function.
 */
using System;
using System.Security.Cryptography;

namespace GALRALIX.DatabaseModel.Disk
{
    public class AESEncryptTransform : ICryptoTransform, IDisposable
    {
        private const int blockSize_ = 16;

        private byte[] lastInitVector_ = new byte[blockSize_];
        private byte[] outTemp_ = new byte[blockSize_];
        private byte[] inTemp_ = new byte[blockSize_];

        /// <summary>
        /// True until the first TransformBlock call, and never set back, even when that call then
        /// throws on a bad count.
        /// </summary>
        private bool firstTransform_ = true;

        public AESEncryptTransform()
        {
        }

        #region ICryptoTransform Members

        public bool CanReuseTransform
        {
            get
            {
                return true;
            }
        }

        public bool CanTransformMultipleBlocks
        {
            get
            {
                return true;
            }
        }

        public int InputBlockSize
        {
            get
            {
                return blockSize_;
            }
        }

        public int OutputBlockSize
        {
            get
            {
                return blockSize_;
            }
        }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            firstTransform_ = false;

            if (inputCount % InputBlockSize != 0 || inputCount == 0)
                throw new System.Exception("Invalid parameter inputCount");

            int outputCount = Cryptor.EncryptBlock(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset, lastInitVector_);
            if (outputCount < 0)
                throw new System.Exception("EncryptBlock failed");

            // The vector is taken from the output, since that is the ciphertext. For example, 32
            // bytes written at outputOffset 0 leave output bytes 16..31 as the next vector.
            System.Array.Copy(outputBuffer, outputOffset + outputCount - OutputBlockSize, lastInitVector_, 0, lastInitVector_.Length);
            
            return outputCount;
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            if (inputCount > InputBlockSize)
                throw new System.Exception("Invalid parameter inputCount");

            // An empty final call after earlier blocks still goes to EncryptFinalBlock with zero
            // bytes, and whatever it returns closes the output. Only a transform that never saw a
            // block returns an empty array here.
            if (inputCount == 0 && firstTransform_)
                return new byte[0];
            
            int outputCount = Cryptor.EncryptFinalBlock(inputBuffer, inputOffset, inputCount, outTemp_, 0, lastInitVector_);
            if (outputCount < 0)
                throw new System.Exception("TransformFinalBlock failed");

            // outputCount comes from the native call and sets the size of the returned copy of
            // outTemp_.
            byte[] result = new byte[outputCount];
            System.Array.Copy(outTemp_, 0, result, 0, outputCount);

            return result;
        }

        #endregion

        #region IDisposable Members
        public void Dispose()
        {
        }
        #endregion

    } // AESEncryptTransform
}
