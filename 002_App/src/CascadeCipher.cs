/// <summary>
/// Combines several block ciphers into one SymmetricAlgorithm whose key is their keys laid end to
/// end. Each inner cipher runs in ECB mode without padding, and the chaining between blocks is done
/// here. The constructor orders the ciphers from largest to smallest block, and CreateEncryptor and
/// CreateDecryptor check the key and IV lengths before handing them to a CascadeTransform, which
/// builds the inner transforms on first use. Within one call, the largest-block cipher takes as
/// many whole blocks as fit and each smaller one takes what is left, so every byte passes through
/// one cipher. One chain buffer, seeded from the IV, links all blocks across calls until
/// TransformFinalBlock resets it.
/// </summary>
internal sealed class CascadeCipher : System.Security.Cryptography.SymmetricAlgorithm {
    private readonly System.Security.Cryptography.SymmetricAlgorithm[] algorithms;
    private readonly int largestBlockSize;
    public CascadeCipher(params System.Security.Cryptography.SymmetricAlgorithm[] algorithms) {
        // Clone copies only the array, so the caller's array keeps its order. The algorithm
        // objects are shared, however, and the loop below changes their Mode and Padding.
        algorithms = (System.Security.Cryptography.SymmetricAlgorithm[])algorithms.Clone();
        // Largest block size first. EnsureTransforms slices the key in this order, and the
        // transform works through the data with the largest cipher first.
        System.Array.Sort<System.Security.Cryptography.SymmetricAlgorithm>(algorithms, (first, second) => second.BlockSize.CompareTo(first.BlockSize));
        this.algorithms = algorithms;
        int keySize = 0;
        foreach (System.Security.Cryptography.SymmetricAlgorithm symmetricAlgorithm in algorithms) {
            keySize += symmetricAlgorithm.KeySize;
            symmetricAlgorithm.Mode = System.Security.Cryptography.CipherMode.ECB;
            symmetricAlgorithm.Padding = System.Security.Cryptography.PaddingMode.None;
        }
        // BlockSize reports the smallest block size, which is the granularity of input the
        // transform accepts. GetBlockSize gives the largest, which sets the IV length. With 16-
        // and 8-byte blocks, BlockSize is 64 and GetBlockSize is 128.
        this.BlockSizeValue = algorithms[algorithms.Length - 1].BlockSize;
        this.LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[1]
        {
            new System.Security.Cryptography.KeySizes(this.BlockSizeValue, this.BlockSizeValue, 0)
        };
        // The key size is the sum of the inner key sizes, so 256 and 128 give 384 bits, and that
        // is the only legal size.
        this.KeySizeValue = keySize;
        this.LegalKeySizesValue = new System.Security.Cryptography.KeySizes[1]
        {
            new System.Security.Cryptography.KeySizes(keySize, keySize, 0)
        };
        this.largestBlockSize = algorithms[0].BlockSize;
        // The cascade itself reports ECB with no padding; CreateTransform does not read these
        // properties.
        this.Mode = System.Security.Cryptography.CipherMode.ECB;
        this.Padding = System.Security.Cryptography.PaddingMode.None;
    }
    public int GetBlockSize() {
        return this.largestBlockSize;
    }
    /// <summary>
    /// The setter stores a copy straight into IVValue, so an IV the length of the largest block is
    /// accepted, whereas the base setter checks against BlockSize, which here is the smallest.
    /// Reading IV before one is set reaches GenerateIV through the base getter, which throws.
    /// </summary>
    public override byte[] IV {
        get {
            return base.IV;
        }
        set {
            this.IVValue = (byte[])value.Clone();
        }
    }
    public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
        return this.CreateTransform(rgbKey, rgbIV, false);
    }
    public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) {
        return this.CreateTransform(rgbKey, rgbIV, true);
    }
    private System.Security.Cryptography.ICryptoTransform CreateTransform(byte[] keyBytes, byte[] ivBytes, bool isEncrypting) {
        // The key must have exactly the summed key size, since EnsureTransforms splits it into
        // consecutive slices, one per inner cipher.
        if (keyBytes.Length * 8 != this.KeySize) {
            throw new System.ArgumentException(StringResolver.GetString(1913259867), StringResolver.GetString(1913259891));
        }
        // The IV must be one largest block long, because the chain buffer is cloned from it and
        // every cipher XORs with its leading bytes.
        if (ivBytes.Length * 8 != this.GetBlockSize()) {
            throw new System.ArgumentException(StringResolver.GetString(1913259896), StringResolver.GetString(1913259793));
        }
        // The key and IV arrays are kept by reference, not copied, and the key is read only when
        // the transform first runs.
        return new CascadeCipher.CascadeTransform(this.algorithms, keyBytes, ivBytes, isEncrypting);
    }
    /// <summary>
    /// Neither key nor IV can be generated, so both must be passed in or set before use.
    /// </summary>
    public override void GenerateIV() {
        throw new System.NotSupportedException();
    }
    public override void GenerateKey() {
        throw new System.NotSupportedException();
    }
    /// <summary>
    /// Holds the chain state between calls, so one instance handles one stream at a time. It can be
    /// reused after TransformFinalBlock clears the chain.
    /// </summary>
    private sealed class CascadeTransform : System.Security.Cryptography.ICryptoTransform, System.IDisposable {
        private readonly byte[] key;
        private readonly byte[] iv;
        private readonly System.Security.Cryptography.SymmetricAlgorithm[] algorithms;
        private System.Security.Cryptography.ICryptoTransform[] transforms;
        private readonly bool isEncrypting;
        private readonly int blockSize;
        /// <summary>
        /// Null until the first block of a message. After that it holds the running chain, one
        /// largest block long, and is updated in place.
        /// </summary>
        private byte[] chain;
        public CascadeTransform(System.Security.Cryptography.SymmetricAlgorithm[] algorithms, byte[] keyBytes, byte[] ivBytes, bool isEncrypting) {
            this.key = keyBytes;
            this.iv = ivBytes;
            this.algorithms = algorithms;
            this.isEncrypting = isEncrypting;
            // Input and output block sizes are the smallest block in bytes; the constructor sorted
            // the array so that this cipher is last.
            this.blockSize = algorithms[algorithms.Length - 1].BlockSize / 8;
        }
        public int InputBlockSize {
            get {
                return this.blockSize;
            }
        }
        public int OutputBlockSize {
            get {
                return this.blockSize;
            }
        }
        public bool CanTransformMultipleBlocks {
            get {
                return true;
            }
        }
        public bool CanReuseTransform {
            get {
                return true;
            }
        }
        /// <summary>
        /// Disposal only drops the inner transforms, and a later TransformBlock rebuilds them
        /// through EnsureTransforms.
        /// </summary>
        public void Dispose() {
            if (this.transforms != null) {
                foreach (System.Security.Cryptography.ICryptoTransform transform in this.transforms) {
                    if (transform != null) {
                        transform.Dispose();
                    }
                }
                this.transforms = null;
            }
        }
        private void EnsureTransforms() {
            System.Security.Cryptography.SymmetricAlgorithm[] algorithms = this.algorithms;
            int count = algorithms.Length;
            if (this.transforms == null) {
                System.Security.Cryptography.ICryptoTransform[] transforms = new System.Security.Cryptography.ICryptoTransform[count];
                int keyOffset = 0;
                for (int index = 0; index < count; index++) {
                    System.Security.Cryptography.SymmetricAlgorithm algorithm = algorithms[index];
                    // Each cipher takes the next KeySize / 8 bytes of the key in sorted order.
                    // With a 32-byte key and then a 16-byte key, the first cipher gets bytes 0..31
                    // and the second gets 32..47.
                    int keyLength = algorithm.KeySize / 8;
                    byte[] key = new byte[keyLength];
                    System.Buffer.BlockCopy(this.key, keyOffset, key, 0, keyLength);
                    keyOffset += keyLength;
                    // This IV only fills the parameter, since in ECB mode the inner cipher does
                    // not use it; chaining happens in EncryptBuffer and DecryptBuffer.
                    byte[] iv = new byte[algorithm.BlockSize / 8];
                    transforms[index] = this.isEncrypting ? algorithm.CreateEncryptor(key, iv) : algorithm.CreateDecryptor(key, iv);
                }
                this.transforms = transforms;
            }
        }
        /// <summary>
        /// Without padding, the output has the same length as the input. The chain then starts
        /// again from the IV.
        /// </summary>
        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) {
            // The final call goes through TransformBlock, so on encryption a count that is not a
            // multiple of the smallest block throws here too.
            byte[] array = new byte[inputCount];
            this.TransformBlock(inputBuffer, inputOffset, inputCount, array, 0);
            this.chain = null;
            return array;
        }
        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
            // Without padding a part block cannot be encrypted, so it is refused rather than left as
            // plaintext.
            if (this.isEncrypting && inputCount % this.blockSize != 0) {
                throw new System.Security.Cryptography.CryptographicException("The data to encrypt is not a whole number of blocks.");
            }
            // Input is copied to the output first and then transformed in place there, so
            // inputBuffer is left unchanged unless it is the same array as outputBuffer.
            System.Buffer.BlockCopy(inputBuffer, inputOffset, outputBuffer, outputOffset, inputCount);
            this.EnsureTransforms();
            if (this.isEncrypting) {
                this.EncryptBuffer(outputBuffer, outputOffset, inputCount);
            } else {
                // Decryption makes no length check, so a tail shorter than the smallest block
                // stays as copied above.
                this.DecryptBuffer(outputBuffer, outputOffset, inputCount);
            }
            return inputCount;
        }
        /// <summary>
        /// Chains blocks CBC-style across all ciphers: each plaintext block is XORed with the
        /// leading bytes of the chain, encrypted in place, and its ciphertext is written back over
        /// those bytes. The split between ciphers depends on count, so decryption must see the same
        /// call sizes. For example, 40 bytes in one call give 32 bytes to the first cipher and 8 to
        /// the second, while calls of 24 and 16 give 16 and 8, then 16.
        /// </summary>
        private void EncryptBuffer(byte[] buffer, int offset, int count) {
            // The chain carries on from the previous call, starting from the IV.
            byte[] chain = this.chain ?? (this.chain = (byte[])this.iv.Clone());
            int done = 0;
            // A cipher only sees what the larger ciphers before it left over, so no byte is
            // transformed twice.
            foreach (System.Security.Cryptography.ICryptoTransform transform in this.transforms) {
                int size = transform.InputBlockSize;
                // Bytes covered by whole blocks of this cipher, rounded down; this needs a
                // power-of-two block size. With 16- and 8-byte blocks and 40 bytes, the first
                // cipher takes 0..31 and the second 32..39.
                int length = count - done & ~(size - 1);
                int end = done + length;
                for (int block = done; block < end; block += size) {
                    int position = block + offset;
                    CascadeTransform.XorBlock(buffer, position, chain, 0, size);
                    transform.TransformBlock(buffer, position, size, buffer, position);
                    // Only the first size bytes of the chain are replaced, so after a smaller
                    // cipher runs, the rest of the chain still holds bytes from an earlier, larger
                    // block.
                    System.Buffer.BlockCopy(buffer, position, chain, 0, size);
                }
                done = end;
                // Once all bytes are covered, the smaller ciphers are skipped. When count is a
                // multiple of the smallest block, the last cipher finishes the data.
                if (end == count) {
                    break;
                }
            }
        }
        /// <summary>
        /// Reverses EncryptBuffer over the same split between ciphers: each block is decrypted in
        /// place and then XORed with the chain.
        /// </summary>
        private void DecryptBuffer(byte[] buffer, int offset, int count) {
            byte[] chain = this.chain ?? (this.chain = (byte[])this.iv.Clone());
            // Sized to the chain, which is the largest block, so it fits every cipher's block.
            byte[] saved = new byte[chain.Length];
            int done = 0;
            foreach (System.Security.Cryptography.ICryptoTransform transform in this.transforms) {
                int size = transform.InputBlockSize;
                int length = count - done & ~(size - 1);
                int end = done + length;
                for (int block = done; block < end; block += size) {
                    int position = block + offset;
                    // The ciphertext is saved first because in-place decryption overwrites it, and
                    // the next block needs it as its chain.
                    System.Buffer.BlockCopy(buffer, position, saved, 0, size);
                    transform.TransformBlock(buffer, position, size, buffer, position);
                    CascadeTransform.XorBlock(buffer, position, chain, 0, size);
                    System.Buffer.BlockCopy(saved, 0, chain, 0, size);
                }
                done = end;
                if (end == count) {
                    break;
                }
            }
        }
        private static void XorBlock(byte[] target, int targetOffset, byte[] source, int sourceOffset, int count) {
            for (int i = 0; i < count; i++) {
                target[targetOffset + i] ^= source[sourceOffset + i];
            }
        }
    }
}
