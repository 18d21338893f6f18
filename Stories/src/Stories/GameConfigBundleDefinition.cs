/*
 * Describes one downloadable bundle by id and timestamp, with file sizes and a separate pair of SD
 * sizes.
 */
using System;

namespace Stories
{

[Serializable]
public class GameConfigBundleDefinition
{
    public string bundleId;
    public long bundleTimeStamp;
    public int fileSize;
    public int uncompressedFileSize;
    public int fileSizeSD;
    public int uncompressedFileSizeSD;
}
	
}
