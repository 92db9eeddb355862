/* Stand-in of the VoidAR-Plugin native library: the cloud-matching switch the app imports directly (CoverScanController). */
static int cloud_matching = 0;

void _startCloudMatching(void) { cloud_matching = 1; }
void _stopCloudMatching(void) { cloud_matching = 0; }
int VoidAR_IsCloudMatching(void) { return cloud_matching; }
