// Replacement for the Unity build of the AWS SDK's S3 client (Amazon.S3, Amazon.S3.Model). A bucket is
// a folder under AmazonS3Client.RootDirectory and an object's key is its file's path inside that
// folder, so DeleteObjectsAsync really deletes the files.
using System;
using System.Collections.Generic;
using System.IO;
using Amazon.Runtime;
using Amazon.S3.Model;

namespace Amazon.S3
{
	public interface IAmazonS3
	{
		void DeleteObjectsAsync(DeleteObjectsRequest request, AmazonServiceCallback<DeleteObjectsRequest, DeleteObjectsResponse> callback);
	}

	public class AmazonS3Exception : Exception
	{
		public AmazonS3Exception(string message) : base(message)
		{
		}
	}

	public class AmazonS3Client : IAmazonS3
	{
		// The folder that holds one folder per bucket. A test or the host points it elsewhere.
		public static string RootDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "S3Buckets");

		public AmazonS3Client(BasicAWSCredentials credentials, RegionEndpoint region)
		{
		}

		// Deletes each key's file, then calls back with the deleted objects, or with the exception when
		// the bucket is missing or a file can't be deleted. As S3 does, a key with no object counts as
		// deleted, and folders left empty go too (S3 has no folders of its own). The call completes before
		// it returns, so a test can look at the files straight after; as with the SDK's callbacks, an
		// exception thrown by the callback is logged, not passed to the caller.
		public void DeleteObjectsAsync(DeleteObjectsRequest request, AmazonServiceCallback<DeleteObjectsRequest, DeleteObjectsResponse> callback)
		{
			AmazonServiceResult<DeleteObjectsRequest, DeleteObjectsResponse> result;
			try
			{
				result = new AmazonServiceResult<DeleteObjectsRequest, DeleteObjectsResponse>(request, DeleteObjects(request), null);
			}
			catch (Exception e)
			{
				result = new AmazonServiceResult<DeleteObjectsRequest, DeleteObjectsResponse>(request, null, e);
			}
			if (callback == null)
			{
				return;
			}
			try
			{
				callback(result);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("AmazonS3Client: the DeleteObjects callback threw " + e);
			}
		}

		private static DeleteObjectsResponse DeleteObjects(DeleteObjectsRequest request)
		{
			if (string.IsNullOrEmpty(request.BucketName))
			{
				throw new AmazonS3Exception("The bucket name is missing.");
			}
			string bucket = Path.GetFullPath(Path.Combine(RootDirectory, request.BucketName));
			if (!Directory.Exists(bucket))
			{
				throw new AmazonS3Exception("The specified bucket does not exist: " + request.BucketName);
			}
			List<string> files = new List<string>();
			foreach (KeyVersion keyVersion in request.Objects)
			{
				string file = Path.GetFullPath(Path.Combine(bucket, keyVersion.Key));
				if (!file.StartsWith(bucket + Path.DirectorySeparatorChar, StringComparison.Ordinal))
				{
					throw new AmazonS3Exception("The key is not inside the bucket: " + keyVersion.Key);
				}
				files.Add(file);
			}
			DeleteObjectsResponse response = new DeleteObjectsResponse();
			for (int i = 0; i < files.Count; i++)
			{
				if (File.Exists(files[i]))
				{
					File.Delete(files[i]);
					RemoveEmptyFolders(Path.GetDirectoryName(files[i]), bucket);
				}
				response.DeletedObjects.Add(new DeletedObject { Key = request.Objects[i].Key });
			}
			return response;
		}

		private static void RemoveEmptyFolders(string folder, string bucket)
		{
			while (folder != null && folder.Length > bucket.Length && Directory.Exists(folder) && Directory.GetFileSystemEntries(folder).Length == 0)
			{
				Directory.Delete(folder);
				folder = Path.GetDirectoryName(folder);
			}
		}
	}
}

namespace Amazon.S3.Model
{
	public class KeyVersion
	{
		public string Key { get; set; }
	}

	public class DeleteObjectsRequest
	{
		public string BucketName { get; set; }

		public List<KeyVersion> Objects { get; set; } = new List<KeyVersion>();
	}

	public class DeletedObject
	{
		public string Key { get; set; }
	}

	public class DeleteObjectsResponse
	{
		public List<DeletedObject> DeletedObjects { get; set; } = new List<DeletedObject>();
	}
}
