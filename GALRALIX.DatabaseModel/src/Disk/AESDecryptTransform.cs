/*
 * Decrypts data in 16-byte blocks for .NET crypto streams by passing each call to the native
 * Cryptor.DecryptBlock and Cryptor.DecryptFinalBlock functions. The instance carries a chaining
 * vector from call to call. After every TransformBlock, the last input block becomes the vector
 * for the next call, so blocks must be fed in stream order. TransformFinalBlock ends the sequence
 * and returns an array sized to what the native call produced.
 */
using System;
using System.Security.Cryptography;

namespace GALRALIX.DatabaseModel.Disk
{
    public class AESDecryptTransform : ICryptoTransform, IDisposable
    {
        private const int blockSize_ = 16;

        /// <summary>
        /// Chaining vector handed to every native call. It starts as a fresh 16-byte array and
        /// afterwards holds the last input block of the previous TransformBlock call.
        /// </summary>
        private byte[] lastInitVector_ = new byte[blockSize_];
        /// <summary>
        /// Fixed scratch buffer the native final-block call writes into, before the result is
        /// trimmed to its real size.
        /// </summary>
        private byte[] outTemp_ = new byte[blockSize_];

        public AESDecryptTransform()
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
            // Only whole, non-empty runs of blocks are accepted: 48 bytes pass, while 40 or 0
            // throw.
            if (inputCount % InputBlockSize != 0 || inputCount == 0)
                throw new System.Exception("Invalid parameter inputCount");

            int outputCount = Cryptor.DecryptBlock(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset, lastInitVector_);
            if (outputCount < 0)
                throw new System.Exception("DecryptBlock failed");

            // With inputCount 48 at offset 0, input bytes 32..47 become the next vector. The input
            // is copied rather than the output, because here the input is the ciphertext the chain
            // runs on.
            System.Array.Copy(inputBuffer, inputOffset + inputCount - InputBlockSize, lastInitVector_, 0, lastInitVector_.Length);

            return outputCount;
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            if (inputCount > InputBlockSize)
                throw new System.Exception("Invalid parameter inputCount");

            // With nothing left there is nothing to decrypt, so the native call is skipped.
            if (inputCount == 0)
                return new byte[0];

            int outputCount = Cryptor.DecryptFinalBlock(inputBuffer, inputOffset, inputCount, outTemp_, 0, lastInitVector_);
            if (outputCount < 0)
                throw new System.Exception("TransformFinalBlock failed");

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

    } // AESDecryptTransform
}
