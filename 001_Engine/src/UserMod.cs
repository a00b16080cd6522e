/*
 * Applies a one-time set of resource changes to a user, loaded from a binary Excel workbook. The
 * constructor reads the Data sheet into simple properties by reflection, the Changes sheet into
 * absolute and delta resource lists, and the Experiments sheet into name and value pairs.
 * TryExecuteMod then uses Version as the key in the user's mod history, so a given version is
 * applied at most once per user. The three-argument overload also asks S3 to delete the user's
 * stored mod files in the production or staging bucket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Excel;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;

namespace Engine {
	public class UserMod {

		/// <summary>
		/// Each recognised sheet fills its own members. If the Changes sheet is missing, Absolutes
		/// and Deltas stay empty, and TryExecuteMod changes no resource.
		/// </summary>
		public UserMod(Stream fileStream) {
			using (var excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream)) {
				do {
					switch (excelReader.Name) {
						case "Data":
							PopulateData(excelReader);
							break;
						case "Changes":
							PopulateChanges(excelReader);
							break;
						case "Experiments":
							PopulateExperiments(excelReader);
							break;
					}
				} while (excelReader.NextResult());
			}
		}

		public List<Resource> Absolutes { get; set; } = new List<Resource>();
		public List<Resource> Deltas { get; set; } = new List<Resource>();

		public List<Experiment> Experiments { get; set; }
		
		public string Message { get; set; }
		public string Version { get; set; }

		public void PopulateData(IExcelDataReader excelReader) {

			// Reflection lets any public string, int, float, double or bool property be set from a
			// row whose first cell equals the property name. For example, a row reading Message |
			// Welcome back sets Message. List properties match no branch and are left alone.
			var properties = GetType().GetProperties( BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public );

			// No header row is skipped here, so every row, the first one included, is compared
			// with the property names.
			while( excelReader.Read() ) {
				foreach ( var propertyInfo in properties ) {
                    if (excelReader.GetString(0) == propertyInfo.Name) {
                        if( propertyInfo.PropertyType == typeof(string) ) {
                            propertyInfo.SetValue( this, excelReader.GetString(1), null );
                        } else if ( propertyInfo.PropertyType == typeof(int) ) {
                            propertyInfo.SetValue( this, excelReader.GetInt32(1), null );
                        } else if ( propertyInfo.PropertyType == typeof(float) ) {
                            propertyInfo.SetValue( this, excelReader.GetFloat(1), null );
                        } else if ( propertyInfo.PropertyType == typeof(double) ) {
                            propertyInfo.SetValue( this, excelReader.GetDouble(1), null );
                        } else if ( propertyInfo.PropertyType == typeof(bool) ) {
                            propertyInfo.SetValue( this, excelReader.GetBoolean(1), null );
                        }
                    }
				
					if (excelReader.GetString(0) == "Version") {
                        Version = excelReader.GetString(1);
                    }
				}
			}
		}

		private void PopulateExperiments(IExcelDataReader excelReader) {
			// Experiments is assigned only here, so it stays null when the workbook has no
			// Experiments sheet.
			Experiments = new List<Experiment>();
            excelReader.Read(); // Read past headers
            
			while (excelReader.Read()) {
                // Experiments aren't a required portion of a mod. If experiment name is null there are none to add
                if (!String.IsNullOrEmpty(excelReader.GetString(0))) {
                    string experimentName = excelReader.GetString(0);
                    int experimentValue = excelReader.GetInt32(1);

                    Experiments.Add(new Experiment() { Name = experimentName, Value = experimentValue});
                }	
			}
        }


		private void PopulateChanges(IExcelDataReader excelReader) {

			// New lists are created here, so a later Changes sheet replaces the rows of an earlier
			// one instead of adding to them.
			Absolutes = new List<Resource>();
			Deltas = new List<Resource>();

			excelReader.Read();
			while( excelReader.Read() ) {
				// The type in column 2 is compared case-sensitively. Rows whose type is neither
				// absolute nor delta are read and then dropped.
				var type = excelReader.GetString(2);
				var change = new Resource {
					Name = excelReader.GetString(0),
					Count = excelReader.GetDouble(1)
				};
				if (type == "absolute") {
					Absolutes.Add(change);
				} else if(type == "delta") {
					Deltas.Add(change);
				}
			}
		}

		public bool TryExecuteMod(User user) {
			// A version already in the history returns false and changes nothing, so repeated
			// calls have no effect after the first.
			if (user.UserModHistory.Contains(Version)) {
				return false;
            }
            
			// Absolutes run before deltas, so a resource listed in both ends at the absolute plus
			// the delta: an absolute of 100 and then a delta of 50 gives 150.
			foreach (var resource in Absolutes) {
				user.GetResource(resource.Name).Count = resource.Count;
			}
			foreach (var resource in Deltas) {
				user.GetResource(resource.Name).Count += resource.Count;
			}

			// Recording the version after the changes is what blocks a second application.
			user.UserModHistory.Add(Version);

			return true;
        }

        public bool TryExecuteMod(User user, string gameName, bool IsProd) {
			if (user.UserModHistory.Contains(Version)) {
				return false;
            }
            
			foreach (var resource in Absolutes) {
				user.GetResource(resource.Name).Count = resource.Count;
			}
			foreach (var resource in Deltas) {
				user.GetResource(resource.Name).Count += resource.Count;
			}

			user.UserModHistory.Add(Version);

            // Remove user mod files from S3
            if (IsProd) {
                // The IsProd flag picks the production or staging bucket and region. The deletion
                // is only started here and runs asynchronously, so true is returned before S3
                // replies.
                DeleteFolder("example-games", gameName, user.UserID, true);
            } else {
                DeleteFolder("example-staging", gameName, user.UserID, false);
            }

			return true;
        }

        private void DeleteFolder(string bucket, string gameName, string userId, bool isProd){
            try {
                // Sets a process-wide AWS SDK option that sends requests through UnityWebRequest.
                AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWebRequest;

                var credentials = new BasicAWSCredentials("YOUR_AWS_ACCESS_KEY_ID",  "YOUR_AWS_SECRET_ACCESS_KEY");
                IAmazonS3 client = null;
                if (isProd) {
                    client = new AmazonS3Client(credentials, RegionEndpoint.USWest1);
                } else {
                    client = new AmazonS3Client(credentials, RegionEndpoint.USWest2);
                }

                var s3Request1 = new List<KeyVersion>();
                // Each of the two requests deletes a single key:
                // <game>/Users/<userId>/UserMod.bytes here, and the matching UserMod.json below.
                s3Request1.Add(new KeyVersion() { Key = gameName + "/Users/" + userId + "/UserMod.bytes" });
                var deleteObjectsRequest1 = new DeleteObjectsRequest {
                    BucketName = bucket,
                    Objects = s3Request1
                };
                client.DeleteObjectsAsync(deleteObjectsRequest1, (AmazonServiceResult<DeleteObjectsRequest, DeleteObjectsResponse> responseObj) => {
                    if(responseObj.Exception == null){
                        responseObj.Response.DeletedObjects.ForEach((dObj) => {
                        });
                    } else {
                        // Failures reported through the callback are only logged. They never reach
                        // the catch block below, which sees only exceptions raised while the
                        // client or requests are set up or sent.
                        Logger.LogError("S3Client An Error occured");
                    }
                });

                var s3Request2 = new List<KeyVersion>();
                s3Request2.Add(new KeyVersion() { Key = gameName + "/Users/" + userId + "/UserMod.json" });
                var deleteObjectsRequest2 = new DeleteObjectsRequest {
                    BucketName = bucket,
                    Objects = s3Request2
                };
                client.DeleteObjectsAsync(deleteObjectsRequest2, (AmazonServiceResult<DeleteObjectsRequest, DeleteObjectsResponse> responseObj) => {
                    if(responseObj.Exception == null){
                        responseObj.Response.DeletedObjects.ForEach((dObj) => {
                        });
                    } else {
                        Logger.LogError("S3Client An Error occured");
                    }
                });
            } catch (Exception ex) {
                Logger.LogError("An Error occured: " + ex.ToString());
            }
        }
	}
}
