#!/usr/bin/env bash
# The Attachments.Expert storage API with curl as the client: saves the admin settings (a local-disk profile) to
# App_Data/License.dat, uploads a file in one PUT and in a multipart upload, lists, gets a range, heads, deletes a file
# and an upload, and shows a bad signature refused. The app must be running, e.g.
#   mono build/XspHost/bin/Debug/net48/XspHost.exe --address 127.0.0.1 --port 16580 --root build/Attachments.Expert/site
# Usage: curl-jobs.sh [http://127.0.0.1:16580] [storage folder]
set -e
base=${1:-http://127.0.0.1:16580}
folder=${2:-$(mktemp -d)}
org=00D000000000001AAA profile=default api=/api/v1/$org/$profile
key=$(openssl rand -base64 64 | tr -d '\n')
# the app's own settings encryption (Code.Settings: AES-256-CBC with its key and IV)
aeskey=$(echo 'AESKEYPLACEHOLDERAESKEYPLACEHOLDERAESKEY000=' | base64 -d | od -An -tx1 | tr -d ' \n')
aesiv=$(echo 'AESIVPLACEHOLDERAESIV0==' | base64 -d | od -An -tx1 | tr -d ' \n')
encrypt() { printf '%s' "$1" | openssl enc -aes-256-cbc -K "$aeskey" -iv "$aesiv" -base64 -A; }
# v1 signature: HMAC-SHA512 over "METHOD\npath[?query]\ndate\nmd5\n" (the query decoded, without sign)
sign() { # method pathAndQuery date md5
  python3 -c 'import sys,hmac,hashlib,base64,urllib.parse as u
m,pq,d,md5,k=sys.argv[1:]; p,_,q=pq.partition("?")
s=m+"\n"+u.unquote(p)+("?"+u.unquote(q) if q else "")+"\n"+d+"\n"+md5+"\n"
print("v1:"+base64.b64encode(hmac.new(base64.b64decode(k),s.encode(),hashlib.sha512).digest()).decode())' "$1" "$2" "$3" "$4" "$key"
}
call() { # method pathAndQuery [curl args...]; x-content-md5 from $md5 when set
  local m=$1 pq=$2; shift 2
  local d; d=$(LC_ALL=C date -u '+%a, %-d %b %Y %H:%M:%S Z')
  local sm=$m; [ "$m" = HEAD ] && sm=GET
  curl -sS -X "$m" ${md5:+-H "x-content-md5: $md5"} -H "x-signature-date: $d" -H "Authorization: $(sign "$sm" "$pq" "$d" "$md5")" "$@" "$base$pq"
  echo
}
echo "== admin settings (saved to App_Data/License.dat)"
body=$(encrypt "{\"Organization\":{\"Id\":\"$org\",\"Name\":\"Example\"},\"AttachmentSettings\":{\"Id\":\"a01\",\"ATT_EXP__Exclude_Extensions__c\":\"false\",\"ATT_EXP__Fields_Show_On_Update__c\":\"false\",\"ATT_EXP__Max_File_Size_MB__c\":\"10\",\"ATT_EXP__File_Name_Append__c\":\"false\",\"ATT_EXP__Debug__c\":\"true\"},\"StorageSettings\":{\"Name\":\"$profile\",\"ATT_EXP__Type__c\":\"localdisk\",\"ATT_EXP__Base_Folder__c\":\"$folder\",\"ATT_EXP__Secret_Key__c\":\"$(encrypt "$key")\"}}")
call PUT "$api/settings-test.txt?test=true" -i --data-binary "$body" | grep -i -E '^(HTTP|ETag)'
echo "== one PUT"
printf 'hello attachments world' > "$folder.a.txt"
md5=$(md5sum < "$folder.a.txt" | cut -d' ' -f1) call PUT "$api/docs/a.txt" -i --data-binary @"$folder.a.txt" | grep -i -E '^(HTTP|ETag)'
echo "== list by prefix";  call GET "$api?prefix=docs/"
echo "== get bytes 6-16";  call GET "$api/docs/a.txt" -H 'Range: bytes=6-16'
echo "== head";            call HEAD "$api/docs/a.txt" -I | grep -i -E '^(HTTP|Content-Length)'
echo "== multipart upload"
id=$(call POST "$api/docs/b.txt" -d '' | python3 -c 'import json,sys; print(json.load(sys.stdin)["Data"])')
printf 'first part, ' > "$folder.p1"; printf 'second part' > "$folder.p2"
e1=$(md5sum < "$folder.p1" | cut -d' ' -f1); e2=$(md5sum < "$folder.p2" | cut -d' ' -f1)
md5=$e1 call PUT "$api?uploadId=$id&part=1" --data-binary @"$folder.p1" -o /dev/null
md5=$e2 call PUT "$api?uploadId=$id&part=2" --data-binary @"$folder.p2" -o /dev/null
call GET "$api?uploads="
call POST "$api?uploadId=$id" -i -H 'Content-Type: application/json' -d "[{\"PartNumber\":1,\"ETag\":\"$e1\"},{\"PartNumber\":2,\"ETag\":\"$e2\"}]" | grep -i -E '^(HTTP|ETag)'
call GET "$api/docs/b.txt"
echo "== an upload given up"
id=$(call POST "$api/docs/c.txt" -d '' | python3 -c 'import json,sys; print(json.load(sys.stdin)["Data"])')
call DELETE "$api?uploadId=$id"; call GET "$api?uploads="
echo "== delete a file";   call DELETE "$api/docs/a.txt"; call GET "$api?prefix=docs/"
echo "== bad signature"
curl -sS -i -H "x-signature-date: $(LC_ALL=C date -u '+%a, %-d %b %Y %H:%M:%S Z')" -H 'Authorization: v1:AAAA' "$base$api/docs/b.txt" | grep -E '^HTTP|invalid'
rm -f "$folder".a.txt "$folder".p1 "$folder".p2
